/*
 * Validates a support request and posts it to the "support" endpoint, then reports the outcome
 * through a callback with an Error code. SendSupportRequest checks three things in order: that a
 * current user exists, then the email, then the message. The first failure calls the callback
 * straight away and returns, so no request is sent. Once all checks pass, it sends the email, the
 * message and device details from GenerateMetaData, and maps the server's response to success,
 * MaxTicketLimit or RequestFailed.
 */
using TorvaRa.Networking.UserIdentification;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TorvaRa.Networking
{
	public static class MKSupport
	{
		public enum Error
		{
			None,
			BadEmail,
			BadMessage,
			RequestFailed,
			MaxTicketLimit,
			NoUser
		}

		public delegate void SupportResultDelegate(bool success, Error error);

		/// <summary>
		/// The callback may be null. When it is given, each path calls it once. Validation failures
		/// call it before this method returns, while the server's answer arrives later through the
		/// response delegate.
		/// </summary>
		public static void SendSupportRequest(string email, string message, SupportResultDelegate callback)
		{
			if(MKUserID.CurrentUser == null)
			{
				if(callback != null) callback(false, Error.NoUser);
				return;
			}

			Error error = ValidateEmail(email);
			if(error != Error.None)
			{
				if(callback != null) callback(false, error);
				return;
			}

			error = ValidateMessage(message);
			if(error != Error.None)
			{
				if(callback != null) callback(false, error);
				return;
			}

			TorvaRa.Networking.Support.MKRequestSupport request = new TorvaRa.Networking.Support.MKRequestSupport(email, message, GenerateMetaData());

			MKNet.SendPostRequest("support", null, request, delegate(MKNet.Response result)
			{
				if(result.IsError)
				{
					// Only an exact match of this error text becomes MaxTicketLimit. Any other
					// server error, even a reworded limit message, becomes RequestFailed.
					if(callback != null) callback(false, result.error != "Open support ticket limit reached." ? Error.RequestFailed : Error.MaxTicketLimit);
				}
				else
				{
					if(callback != null) callback(true, Error.None);
				}
			});
		}

		private static readonly Regex emailRegex = new Regex(@"^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\.[a-zA-Z](-?[a-zA-Z0-9])*)+$");

		/// <summary>
		/// The message must be between 1 and 1000 characters long. A message of exactly 1000
		/// characters passes, and one of 1001 fails.
		/// </summary>
		private static Error ValidateMessage(string message)
		{
			// verify message length
			if(string.IsNullOrEmpty(message) || message.Length > 1000)
				return Error.BadMessage;
			return Error.None;
		}

		private static Error ValidateEmail(string email)
		{
			if(string.IsNullOrEmpty(email))
				return Error.BadEmail;

			try
			{
				return emailRegex.IsMatch(email) ? Error.None : Error.BadEmail;
			}
			catch
			{
				return Error.BadEmail;
			}
		}

		private static TorvaRa.Networking.Support.MetaData GenerateMetaData()
		{
			return new TorvaRa.Networking.Support.MetaData
			{
				model = SystemInfo.deviceModel,
				gfxDeviceId = SystemInfo.graphicsDeviceID,
				gfxDeviceVendorId = SystemInfo.graphicsDeviceVendorID,
				gfxMemory = SystemInfo.graphicsMemorySize,
				systemMemory = SystemInfo.systemMemorySize,
				processor = SystemInfo.processorType,
				source = string.Format("{0} :: {1}", Application.installMode, Application.installerName)
			};
		}
	}
}
