/*
 * Builds a lightweight tree node for one connection entry. The two Create overloads copy the same
 * five fields (name, id, type, subtype and master subtype) from either a ConnectionInfoEntity,
 * through its MetaData, or a Connection. The private constructor forces creation through Create
 * and always starts Children as an empty list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Models.DPS
{
	public class EntrySummary
	{
		/// <summary>
		/// The setter is private, so outside code adds to this list rather than replacing it.
		/// </summary>
		public List<EntrySummary> Children
		{
			get;
			private set;
		}

		public string ConnectionSubType
		{
			get;
			set;
		}

		public ConnectionType ConnectionType
		{
			get;
			set;
		}

		public Guid Id
		{
			get;
			set;
		}

		public string MasterSubType
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Parent is left out of JSON so the child-to-parent back reference does not form a
		/// reference loop when a tree is serialized.
		/// </summary>
		[JsonIgnore]
		public EntrySummary Parent
		{
			get;
			set;
		}

		private EntrySummary()
		{
			this.Children = new List<EntrySummary>();
		}

		/// <summary>
		/// Reads connection.MetaData, so a connection whose MetaData is null fails here with a
		/// NullReferenceException.
		/// </summary>
		public static EntrySummary Create(ConnectionInfoEntity connection)
		{
			return new EntrySummary
			{
				ConnectionSubType = connection.MetaData.ConnectionSubType,
				ConnectionType = connection.MetaData.ConnectionType,
				Id = connection.ID,
				Name = connection.Name,
				MasterSubType = connection.MetaData.ConnectionMasterSubType
			};
		}

		public static EntrySummary Create(Connection connection)
		{
			return new EntrySummary
			{
				ConnectionSubType = connection.ConnectionSubType,
				ConnectionType = connection.ConnectionType,
				Id = connection.ID,
				Name = connection.Name,
				MasterSubType = connection.ConnectionMasterSubType
			};
		}
	}
}
