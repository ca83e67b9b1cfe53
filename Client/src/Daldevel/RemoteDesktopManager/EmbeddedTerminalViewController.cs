/*
 * Hosts a local terminal in an embedded view, with a search bar above it. The constructor sets up
 * the terminal, and LoadView lays out both views, wires their events and connects. The terminal
 * gets keyboard focus on connect, when content focus is requested and when the search bar closes.
 * The search bar stays at zero height until the terminal raises OnFindPanel, and its search
 * requests are passed on to the terminal.
 */
using System;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Protocols;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	public class EmbeddedTerminalViewController : BaseEmbeddedViewController
	{
		private readonly XtermLocal terminal = new XtermLocal();

		public EmbeddedTerminalViewController(ConnectionEngine engine) : base(engine)
		{
			Text = UIResources.lblTerminal;

			DaldevelTerminalManager.SetupLocalTerminal(Engine, this.terminal);
		}

		private NSView TerminalView
		{
			get
			{
				return terminal;
			}
		}

		public override void LoadView()
		{
			View = new BaseView(Engine);
			searchView = new SearchBar();

			searchView.TranslatesAutoresizingMaskIntoConstraints = false;
			TerminalView.TranslatesAutoresizingMaskIntoConstraints = false;

			View.AddSubview(searchView);
			View.AddSubview(TerminalView);

			terminal.OnFindPanel += FindPanel;
			terminal.Connected += TerminalConnected;
			terminal.Disconnected += TerminalDisconnected;
			searchView.OnSearch += Search;
			searchView.OnClose += SearchViewClose;

			// A height constraint with no second item and constant 0 keeps the search bar
			// collapsed; FindPanel sets it to 30 and SearchViewClose resets it to 0.
			searchHeightConstraint = NSLayoutConstraint.Create(searchView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
			searchView.AddConstraint(searchHeightConstraint);

			// The terminal's top is pinned to the search bar's bottom, so the terminal fills the
			// whole view while the bar has zero height.
			View.AddConstraints(new[]
			{
				//Search bar
				NSLayoutConstraint.Create(searchView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(searchView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(searchView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),

				//Terminal
				NSLayoutConstraint.Create(TerminalView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, searchView, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(TerminalView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(TerminalView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(TerminalView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
			});

			// Connect is called only after the handlers are attached, so the Connected event that
			// moves focus to the terminal is not missed.
			terminal.Connect();
		}

		/// <summary>
		/// Only the search bar events are unhooked here, and only when the base agrees to release;
		/// the terminal's own events are removed in TerminalDisconnected.
		/// </summary>
		public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			if (searchView != null)
			{
				searchView.OnSearch -= Search;
				searchView.OnClose -= SearchViewClose;
			}

			return true;
		}

		protected override void DoFocusContent()
		{
			base.DoFocusContent();

			if (View != null && View.Window != null)
			{
				View.Window.MakeFirstResponder(TerminalView);
			}
		}

		public override void Disconnecting()
		{
			base.Disconnecting();

			terminal.Disconnect();
		}

		private void FindPanel(object sender, EventArgs e)
		{
			searchHeightConstraint.Constant = 30;
			searchView.GetFocus();
		}

		private void Search(string value, TextSearchType type, bool next, bool caseSensitive)
		{
			// next true searches forward and false searches backward, with type and case
			// sensitivity passed through unchanged.
			this.terminal.Search(value, next ? TextSearchDirection.Forward : TextSearchDirection.Backward, type, caseSensitive);
		}

		private void SearchViewClose()
		{
			searchHeightConstraint.Constant = 0;
			View?.Window?.MakeFirstResponder(TerminalView);
		}

		private void TerminalConnected(object sender, EventArgs e)
		{
			if (View != null && View.Window != null)
			{
				View.Window.MakeFirstResponder(TerminalView);
			}
		}

		/// <summary>
		/// Once the terminal disconnects, its events are unhooked, so later find-panel or connect
		/// events no longer reach this controller.
		/// </summary>
		private void TerminalDisconnected(object sender, EventArgs e)
		{
			terminal.OnFindPanel -= FindPanel;
			terminal.Connected -= TerminalConnected;
			terminal.Disconnected -= TerminalDisconnected;
		}

		private NSLayoutConstraint searchHeightConstraint;

		private SearchBar searchView;
	}
}
