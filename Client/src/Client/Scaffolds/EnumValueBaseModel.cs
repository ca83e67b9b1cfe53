/*
 * Abstract NSObject base that exposes an EnumValueBase, held in a protected property, as
 * observable name and text values, with its own PropertyChanged event for C# listeners. Name is
 * read-only. Text writes through only on a change and notifies by hand, so
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for the text key alone.
 */
namespace Client.Scaffolds
{
	using System;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using Daldevel.RemoteDesktopManager.Localizations;
	using Foundation;
	using ObjCRuntime;

	public abstract class EnumValueBaseModel : NSObject
	{
		protected EnumValueBase enumValueBase { get; set; }

		private static readonly string[] KeysIgnoringAutoNotification = null;

		[Export("name")]
		public string? Name
		{
			get
			{
				if (this.enumValueBase == null)
				{
					return null;
				}
				if (this.enumValueBase.Name == null)
				{
					return string.Empty;
				}
				return this.enumValueBase.Name;
			}		
		}

		[Export("text")]
		public string? Text
		{
			get
			{
				if (this.enumValueBase == null)
				{
					return null;
				}
				if (this.enumValueBase.Text == null)
				{
					return string.Empty;
				}
				return this.enumValueBase.Text;
			}
			set
			{
				if (this.enumValueBase.Text != value)
				{
					this.WillChangeValue("text");
					this.enumValueBase.Text = value;
					this.DidChangeValue("text");
				
					this.OnPropertyChanged(nameof(this.Text));
				}
			}		
		}


		public event PropertyChangedEventHandler? PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Neither constructor assigns enumValueBase, so both getters return null until a subclass
		/// sets it.
		/// </summary>
		public EnumValueBaseModel(NativeHandle handle) : base(handle)
		{
		}
		
		protected EnumValueBaseModel()
		{
		}
		
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if ((KeysIgnoringAutoNotification != null) && (KeysIgnoringAutoNotification.Contains(key)))
			{
				return false;
			}
			// Every other key, including "name", returns true; this method does not consult
			// NSObject first.
			switch (key)
			{
				case "text":
					return false;
			}
			return true;
		}
	}
}
