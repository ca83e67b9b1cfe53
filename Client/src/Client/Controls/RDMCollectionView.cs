/*
 * An AppKit collection view that lets its owner supply handlers for the copy:, paste:, delete: and
 * move: commands. Each command has an action and an optional enabled test, both stored by a
 * setter. RespondsToSelector answers for these selectors from that pair, and the exported methods
 * repeat the same check when called, playing the Funk sound instead of acting when it fails.
 */
using System;
using Foundation;
using AppKit;
using static Daldevel.RemoteDesktopManager.SoundHelper;

namespace Client.Controls
{
	[Register("RDMCollectionView")]
	public class RDMCollectionView : NSCollectionView
	{
		public RDMCollectionView(NSObjectFlag nSObjectFlag) : base(nSObjectFlag)
		{
		}

		public RDMCollectionView(IntPtr handle) : base(handle)
		{
		}

		public RDMCollectionView() : base()
		{
		}

		public RDMCollectionView(NSCoder coder) : base(coder)
		{
		}

		Action<NSObject> copyAction;
		Func<bool> copyEnabled;
		Action<NSObject> deleteAction;
		Func<bool> deleteEnabled;
		Action<NSObject> moveAction;
		Func<bool> moveEnabled;
		Action<NSObject> pasteAction;
		Func<bool> pasteEnabled;
		
		/// <summary>
		/// With an action set, the answer is the enabled test's result, or true if there is no
		/// test. With no action set, the selector falls back to the base class, so AppKit treats
		/// the command as this view's own only when a handler exists.
		/// </summary>
		public override bool RespondsToSelector(ObjCRuntime.Selector sel)
		{
			if (sel != null)
			{
				switch (sel.Name)
				{
					case "copy:":
						if (copyAction != null)
						{
							if (copyEnabled != null)
							{
								return copyEnabled();
							}
							return true;
						}
						break;
					case "paste:":
						if (pasteAction != null)
						{
							if (pasteEnabled != null)
							{
								return pasteEnabled();
							}
							return true;
						}
						break;
					case "delete:":
						if (deleteAction != null)
						{
							if (deleteEnabled != null)
							{
								return deleteEnabled();
							}
							return true;
						}
						break;
					case "move:":
						if (moveAction != null)
						{
							if (moveEnabled != null)
							{
								return moveEnabled();
							}
							return true;
						}
						break;
				}
			}
			return base.RespondsToSelector(sel);
		}

		/// <summary>
		/// Each setter replaces both fields together. Omitting enabled clears any earlier test, and
		/// passing a null action withdraws the command.
		/// </summary>
		public void SetCopyAction(Action<NSObject> action, Func<bool> enabled = null)
		{
			copyAction = action;
			copyEnabled = enabled;
		}

		public void SetDeleteAction(Action<NSObject> action, Func<bool> enabled = null)
		{
			deleteAction = action;
			deleteEnabled = enabled;
		}

		public void SetMoveAction(Action<NSObject> action, Func<bool> enabled = null)
		{
			moveAction = action;
			moveEnabled = enabled;
		}

		public void SetPasteAction(Action<NSObject> action, Func<bool> enabled = null)
		{
			pasteAction = action;
			pasteEnabled = enabled;
		}
		
		/// <summary>
		/// The action and the test are checked again at call time, because the test's result may
		/// differ from when the menu was validated.
		/// </summary>
		[Export("copy:")]
		void copy(NSObject sender)
		{
			if (copyAction == null || (copyEnabled != null && !copyEnabled()))
			{
				FunkSound.Play();
				return;
			}

			copyAction(sender);
		}

		[Export("delete:")]
		void delete(NSObject sender)
		{
			if (deleteAction == null || (deleteEnabled != null && !deleteEnabled()))
			{
				FunkSound.Play();
				return;
			}

			deleteAction(sender);
		}
		
		[Export("move:")]
		void move(NSObject sender)
		{
			if (moveAction == null || (moveEnabled != null && !moveEnabled()))
			{
				FunkSound.Play();
				return;
			}

			moveAction(sender);
		}

		[Export("paste:")]
		void paste(NSObject sender)
		{
			if (pasteAction == null || (pasteEnabled != null && !pasteEnabled()))
			{
				FunkSound.Play();
				return;
			}

			pasteAction(sender);
		}
	}
}
