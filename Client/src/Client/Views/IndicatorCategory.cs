namespace Client.Views
{
	/// <summary>
	///   <para>Specifies the category of this indicator into a list of known categories.</para>
	/// </summary>
	/// <remarks>
	///   <para>This category should help the host visualizing the indicator to  determine placement.</para>
	///   <para>Some categories might be visualized in different ways.</para>
	/// </remarks>
	public enum IndicatorCategory
	{
		/// <summary>
		///   <para>The indicator is part of the application</para>
		/// </summary>
		ApplicationStatus,

		/// <summary>
		///   <para>The indicator is part of the communications with the user</para>
		/// </summary>
		Communications,

		/// <summary>
		///   <para>The indicator is a system service</para>
		/// </summary>
		SystemServices,

		/// <summary>
		///   <para>The indicator is part of the hardware</para>
		/// </summary>
		Hardware,

		/// <summary>
		///   <para>The indicator is uncategorized</para>
		/// </summary>
		Other
	}

	/// <summary>
	///   <para>Specifies the status of the indicator.</para>
	/// </summary>
	/// <remarks>
	///   <para>Especify a category with <see cref="Indicator.category" />.</para>
	/// </remarks>
	public enum IndicatorStatus
	{
		/// <summary>
		///   <para>The indicator is inactive or dormant</para>
		/// </summary>
		Passive,

		/// <summary>
		///   <para>The indicator is active</para>
		/// </summary>
		Active,

		/// <summary>
		///   <para>The indicator wants to be requesting user attention</para>
		/// </summary>
		NeedsAttention
	}
}
