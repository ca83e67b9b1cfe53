using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Gtk;

namespace Client.Views.Controls
{
	/// <summary>
	/// Class made to groups <see cref="Widget"/> on a condition
	/// </summary>
	public class WidgetGroup
	{
		#region Fields

		/// <summary>
		/// Set while DestroyWidgets runs so Destroyed callbacks do not call Remove on the list
		/// being iterated.
		/// </summary>
		private bool isDestroying;
		private Widget mainToggleWidget;
		private readonly List<Widget> widgets;
		private bool visible;
		private bool sensitive;

		#endregion

		#region Constructors

		/// <summary>
		/// Groups the given widgets (nulls are skipped). Until told otherwise, the group follows its
		/// main toggle widget with its sensitivity, under a condition that always holds.
		/// </summary>
		public WidgetGroup(params Widget[] widgets)
		{
			this.widgets = new List<Widget>();
			ChangeSensitivityOnToggle = true;
			Condition = () => true;

			foreach (var widget in widgets ?? [])
			{
				Add(widget);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Represents the subscribed state of <see cref="MainToggleWidget"/> 
		/// <see cref="Widget.Sensitive"/> property
		/// </summary>
		public bool ChangeSensitivityOnToggle
		{
			get;
			init;
		}

		/// <summary>
		/// Represents the subscribed state of <see cref="MainToggleWidget"/> 
		/// <see cref="Widget.Visible"/> property
		/// </summary>
		public bool ChangeVisibilityOnToggle { get; init; }

		/// <summary>
		/// Represents a callback that will manage the condition to make the <see cref="WidgetGroup"/> 
		/// <see cref="Widget.Visible"/> or <see cref="Widget.Sensitive"/>
		/// </summary>
		public Func<bool> Condition { [return: NotNull]get; init; }

		/// <summary>
		/// Represents the widget that will define the condition
		/// </summary>
		public Widget MainToggleWidget
		{
			get => mainToggleWidget;
			set
			{
				// The old widget is unbound before replacing it, so a group never listens to two
				// main widgets.
				UnbindWidget(mainToggleWidget);
				mainToggleWidget = value;
				BindWidget(value);
			}
		}

		/// <summary>
		/// Will unregister the <see cref="OnMainWidgetToggled"/> <see cref="EventHandler"/>
		/// </summary>
		/// <param name="widget"><see cref="Widget"/> that will get unregistered</param>
		private void UnbindWidget(Widget widget)
		{
			switch (widget)
			{
				case null:
					return;
				case ToggleButton toggleButton:
					toggleButton.Toggled -= OnMainWidgetToggled;
					break;
				case ComboBox comboBox:
					comboBox.Changed -= OnMainWidgetToggled;
					break;
				case TreeView treeView:
					treeView.Selection.Changed -= OnMainWidgetToggled;
					break;
			}
		}

		/// <summary>
		/// Will register the <see cref="OnMainWidgetToggled"/> <see cref="EventHandler"/>
		/// </summary>
		/// <param name="widget"><see cref="Widget"/> that will be register</param>
		private void BindWidget(Widget widget)
		{
			switch (widget)
			{
				case null:
					return;
				case ToggleButton toggleButton:
					toggleButton.Toggled += OnMainWidgetToggled;
					break;
				case ComboBox comboBox:
					comboBox.Changed += OnMainWidgetToggled;
					break;
				case TreeView treeView:
					treeView.Selection.Changed += OnMainWidgetToggled;
					break;
			}

			// Applies the current state at bind time, before any toggle event fires.
			OnMainWidgetToggled(mainToggleWidget, null);
		}

		/// <summary>
		/// Represents the subscribed state of <see cref="MainToggleWidget"/> 
		/// <see cref="Widget.Sensitive"/> property
		/// </summary>
		public bool Sensitive
		{
			get => sensitive;
			set
			{
				sensitive = value;
				widgets.ForEach(widget => widget.Sensitive = value);
			}
		}

		/// <summary>
		/// Represents the subscribed state of <see cref="MainToggleWidget"/> 
		/// <see cref="Widget.Visible"/> property
		/// </summary>
		public bool Visible
		{
			get => visible;
			set
			{
				visible = value;
				widgets.ForEach(widget => widget.Visible = value);
			}
		}

		public bool InverseValue { get; set; }

		/// <summary>
		/// <see cref="Widgets"/> registered in the <see cref="WidgetGroup"/>
		/// </summary>
		public Widget[] Widgets => widgets.ToArray();

		#endregion

		#region Methods

		/// <summary>
		/// Adds a widget to the <see cref="Widgets"/> collection
		/// </summary>
		/// <param name="widget"><see cref="Widget"/> that will be add</param>
		public void Add(Widget widget)
		{
			if (isDestroying || widget is null)
			{
				return;
			}

			widgets.Add(widget);
			// Destroyed widgets remove themselves so the group never holds destroyed widgets.
			widget.Destroyed += (sender, args) => Remove(widget);
		}

		/// <summary>
		/// Remove a widget to the <see cref="Widgets"/> collection
		/// </summary>
		/// <param name="widget"><see cref="Widget"/> that will be remove</param>
		public void Remove(Widget widget)
		{
			if (isDestroying)
			{
				return;
			}

			widgets.Remove(widget);
		}

		/// <summary>
		/// Destroy widgets in <see cref="Widgets"/> and <see cref="Widget.Dispose"/> them. 
		/// Will call <see cref="Widget.Destroy"/> and <see cref="GLib.Object.Dispose()"/> to all elements of the <see cref="Widgets"/>
		/// </summary>
		public void DestroyWidgets()
		{
			isDestroying = true;

			widgets.ForEach(w =>
			{
				w.Destroy();
				w.Dispose();
			});

			widgets.Clear();

			// Cleared afterwards so later Add and Remove calls work again.
			isDestroying = false;
		}

		/// <summary>
		/// Set the widget group state to <see cref="Widget.Sensitive"/> and <see cref="Widget.Visible"/> depending of the value of the <see cref="Condition"/>. 
		/// </summary>
		public bool SetControlStates()
		{
			// Applies Condition directly, without considering the main toggle widget.
			bool condition = Condition();

			if (ChangeSensitivityOnToggle)
			{
				Sensitive = condition;
			}

			if (ChangeVisibilityOnToggle)
			{
				Visible = condition;
			}

			return condition;
		}

		/// <summary>
		/// Change the values of the group widgets <see cref="Widget.Sensitive"/> and <see cref="Widget.Visible"/> if the <see cref="Condition"/> is respected.
		/// </summary>
		/// <param name="sender"><see cref="Widget"/> that is concerned by the change</param>
		/// <param name="args">Event of the widget</param>
		private void OnMainWidgetToggled(object sender, EventArgs args)
		{
			var condition = Condition();

			// Combo boxes and tree views show whenever Condition holds; toggle buttons also need
			// to be active.
			bool show = mainToggleWidget is ComboBox or TreeView;

			if (MainToggleWidget is ToggleButton mainWidget)
			{
				if (condition)
				{
					show = mainWidget.Active && Condition();
				}
			}

			// InverseValue only affects toggle buttons. When Condition is false the result below
			// stays false even after inversion.
			if (InverseValue && mainToggleWidget is ToggleButton)
			{
				show = !show;
			}

			// Visibility and sensitivity share one result, each applied only when its flag is set.
			var visibleResult = show && condition;

			if (ChangeVisibilityOnToggle)
			{
				Visible = visibleResult;
			}

			if (ChangeSensitivityOnToggle)
			{
				Sensitive = visibleResult;
			}
		}

		#endregion
	}
}
