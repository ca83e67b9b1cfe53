/*
 * Holds the outcome of a device fetch: on success the device array with an empty Message, and on
 * failure a null array with a message and, from the two-argument constructor, XML text.
 */
using Daldevel.SpiceworksManagement.Business;

namespace Daldevel.SpiceworksManagement
{
	/// <summary>
	/// Spiceworks devices result.
	/// </summary>
	public class SpiceworksDevicesResult	
    {
		public SpiceworksDevicesResult(SpiceworksDevices spiceworksDevices)
		{
			// Reads the list directly, so a null argument throws NullReferenceException here.
			SpiceworksDevices = spiceworksDevices.SpiceworksDeviceList;
			Message = string.Empty;
		}

		public SpiceworksDevicesResult(string message)
        {
			SpiceworksDevices = null;
			Message = message;
        }

		public SpiceworksDevicesResult(string message, string xml)
		{
			SpiceworksDevices = null;
			Message = message;
			Xml = xml;
		}

		public string Message { get; set; }
		public SpiceworksDevice[] SpiceworksDevices { get; set; }
		public string Xml { get; set; }
    }
}
