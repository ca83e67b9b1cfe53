/*
 * Holds the saved geometry of four split-view areas (connection tree, split detail, tab container
 * and detail view) as serializable plain data. Each area has its own width, height, X and Y float,
 * and the class has no logic beyond the property storage.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Presenters;

namespace Client.Objects
{
	/// <summary>
	/// The explicit public parameterless constructor and plain get/set properties let a serializer
	/// create the object and fill in the stored sizes and positions.
	/// </summary>
	[Serializable]
	public class SplitViewsSavePosition
	{
		public SplitViewsSavePosition()
		{
		}

		public float ConnectionTreeWidth { get; set; }
		public float ConnectionTreeHeight { get; set; }
		public float ConnectionTreeX { get; set; }
		public float ConnectionTreeY { get; set; }

		public float SplitDetailWidth { get; set; }
        public float SplitDetailHeight { get; set; }
        public float SplitDetailX { get; set; }
        public float SplitDetailY { get; set; }
        
		public float TabContainerWidth { get; set; }
        public float TabContainerHeight { get; set; }
        public float TabContainerX { get; set; }
        public float TabContainerY { get; set; }

        public float DetailViewWidth { get; set; }
        public float DetailViewHeight { get; set; }
        public float DetailViewX { get; set; }
        public float DetailViewY { get; set; }
	}
}
