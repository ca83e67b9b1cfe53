using System;
using System.Text;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes a vault (RepositoryEntity) to Cocoa bindings under lower-camel KVC keys; the entity is
	/// wrapped, not copied, so edits made here show up in the caller's instance.
	/// </summary>
	public class RepositoryEntityModel : NSObject
	{
		public RepositoryEntityModel(IntPtr handle) : base(handle)
		{
			this.Repository = new RepositoryEntity();
		}

		public RepositoryEntityModel(RepositoryEntity repository)
		{
			this.Repository = repository;
		}

		public RepositoryEntityModel(ConnectionEngine engine, RepositoryEntity repository) : this(repository)
		{
			this.Engine = engine;
		}

		public ConnectionEngine Engine { get; }

		public RepositoryEntity Repository { get; }

		public RepositorySettings RepositorySettings => this.Repository.RepositorySettings;

		public string ID => this.Repository.IDString;

		public string IDString => this.Repository.IDString;

		public bool IsAllowedOffline => this.Repository.IsAllowedOffline;

		public AppKit.NSImage SmallImage => this.Repository.SmallImage;

		[Export("name")]
		public string Name
		{
			get => this.Repository?.Name ?? string.Empty;
			set
			{
				if (this.Repository.Name != value)
				{
					WillChangeValue("name");
					this.Repository.Name = value;
					DidChangeValue("name");
				}
			}
		}

		[Export("description")]
		public string RepositoryEntityDescription
		{
			get => this.Repository?.Description ?? string.Empty;
			set
			{
				if (this.Repository.Description != value)
				{
					WillChangeValue("description");
					this.Repository.Description = value;
					DidChangeValue("description");
				}
			}
		}

		[Export("selected")]
		public bool Selected
		{
			get => this.Repository.Selected;
			set
			{
				WillChangeValue("selected");
				this.Repository.Selected = value;
				DidChangeValue("selected");
			}
		}

		/// <summary>
		/// Writes the vault's master password hash; an empty password leaves an empty hash, which
		/// stands for "no master password".
		/// </summary>
		public string MasterPassword
		{
			set => this.RepositorySettings.MasterPasswordHash = string.IsNullOrEmpty(value) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(Managed.HashPassword(Encoding.UTF8.GetBytes(value)));
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			switch (key)
			{
				case "name":
				case "description":
				case "selected":
					return false;
			}
			return true;
		}
	}
}
