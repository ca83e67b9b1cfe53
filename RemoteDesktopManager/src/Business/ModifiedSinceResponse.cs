/*
 * Carries a modified-since reply: status code, last-modified time and raw body bytes, with a
 * lazily decoded text view.
 */
using System;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

public class ModifiedSinceResponse
{
	private string body;

	private bool bodySet;

	public string Body
	{
		get
		{
			if (bodySet)
			{
				return body;
			}
			try
			{
				// The flag is set before decoding, so if decoding throws, the error is logged once
				// and later reads return null without retrying.
				bodySet = true;
				body = Encoding.UTF8.GetString(ByteArray);
			}
			catch
			{
				LogManager.LogError("ModifiedSinceResponse.ByteArray not UTF enconded");
			}
			return body;
		}
	}

	public byte[] ByteArray { get; set; }

	public DateTime LastModified { get; set; }

	public HttpStatusCode StatusCode { get; set; }
}
