/*
 * Automation peer reporting the class name "SwimlaneChart", and the chart's Title as its name, or
 * "Swimlane Chart" when the title is empty.
 */
using Avalonia.Controls.Charts;

internal class SwimlaneChartAutomationPeer : ChartAutomationPeer
{
	internal SwimlaneChartAutomationPeer(SwimlaneChart owner) : base(owner)
	{
	}

	protected override string GetClassNameCore()
	{
		return "SwimlaneChart";
	}

	protected override string GetNameCore()
	{
		return string.IsNullOrEmpty(((SwimlaneChart)Owner).Title) ? "Swimlane Chart" : ((SwimlaneChart)Owner).Title;
	}
}
