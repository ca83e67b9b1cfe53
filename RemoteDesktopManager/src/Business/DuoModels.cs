/*
 * Holds the data-contract types that Duo API JSON replies deserialize into, plus the exceptions
 * raised when a Duo call fails. Each sealed wrapper maps the JSON "response" member onto a public
 * response model, and every response model derives from BaseDuo. Members without a DataMember
 * attribute are not read from JSON and must be set by the calling code. DuoApiException and
 * DuoBadResponseException both derive from DuoException, which carries the HTTP status code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
   [DataContract]
   public class BaseDuo
   {
      public BaseDuo()
      {
      }

      /// <summary>
      /// Not marked as a DataMember, so deserialization leaves it at its default and code must
      /// assign it.
      /// </summary>
      public DuoStatus Status { get; set; }
   }

   [Serializable]
   public class DuoApiException : DuoException
   {
      /// <summary>
      /// The base constructor gets a built message and a null inner exception; the raw parts stay
      /// available through Code, ApiMessage and ApiMessageDetail.
      /// </summary>
      public DuoApiException(int code, int httpStatus, string apiMessage, string apiMessageDetail)
         : base(httpStatus, FormatString(code, apiMessage, apiMessageDetail), null)
      {
         this.Code = code;
         this.ApiMessage = apiMessage;
         this.ApiMessageDetail = apiMessageDetail;
      }

      protected DuoApiException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context)
      {
      }


      /// <summary>
      /// For example, code 40002 with "Invalid request parameters" and "username" gives "Api
      /// Message : 40002, Invalid request parameters username; ".
      /// </summary>
      private static string FormatString(int code, string apiMessage, string apiMessageDetail)
      {
         return string.Format("Api Message : {0}, {1} {2}; ", code, apiMessage, apiMessageDetail);
      }

      public string ApiMessage { get; private set; }

      public string ApiMessageDetail { get;  private set; }

      public int Code { get; private set; }
   }

   [DataContract]
   sealed class DuoAuthenticationJson : BaseDuoJson
   {
      [DataMember(Name = "response")]
      public DuoAuthenticationResponse Response { get; set; }
      /// <summary>
      /// Not a DataMember, so it stays at its default unless assigned after deserialization.
      /// </summary>
      public System.Net.HttpStatusCode HttpStatusCode { get; set; }
   }

   [DataContract]
   public class DuoAuthenticationResponse : BaseDuo
   {
      public DuoAuthenticationResponse()
      {
      }

      /// <summary>
      /// Computed on every read from Result. Only the exact, case-sensitive string "allow" maps to
      /// Allow; "deny", any other value or an empty string map to Deny. Result must be non-null,
      /// since calling Equals on null throws.
      /// </summary>
      public DuoAuthenticationStatus AuthenticationStatusResult
      {
         get
         {
            if (Result.Equals("allow"))
            {
               return DuoAuthenticationStatus.Allow;
            }

            return DuoAuthenticationStatus.Deny;
         }
      }

      [DataMember(Name = "result")]
      public string Result { get; set; }

      [DataMember(Name = "status_msg")]
      public string StatusMessage { get; set; }

      [DataMember(Name = "trusted_device_token")]
      public string TrustedDeviceToken { get; set; }

      [DataMember(Name = "txid")]
      public string TxID { get; set; }
   }

   [DataContract]
   sealed class DuoAuthenticationStatusJson : BaseDuoJson
   {
      [DataMember(Name = "response")]
      public DuoAuthenticationStatusResponse Response { get; set; }
      public System.Net.HttpStatusCode HttpStatusCode { get; set; }
   }

   [DataContract]
   public class DuoAuthenticationStatusResponse : BaseDuo
   {
      public DuoAuthenticationStatusResponse()
      {
      }

      /// <summary>
      /// Neither this nor AuthenticationStatusResult is a DataMember; they are filled by code,
      /// while StatusAttempt and Result hold the raw JSON strings.
      /// </summary>
      public DuoAuthenticationStatusAttempt AuthenticationStatusAttempt { get; set; }

      public DuoAuthenticationStatus AuthenticationStatusResult { get; set; }
      
      [DataMember(Name = "result")]
      public string Result { get; set; }

      [DataMember(Name = "status")]
      public string StatusAttempt { get; set; }

      [DataMember(Name = "status_msg")]
      public string StatusMessage { get; set; }

      [DataMember(Name = "trusted_device_token")]
      public string TrustedDeviceToken { get; set; }
   }

   [Serializable]
   public class DuoBadResponseException : DuoException
   {
      /// <summary>
      /// The inner exception is kept as InnerException, and its message is also folded into this
      /// exception's message.
      /// </summary>
      public DuoBadResponseException(int httpStatus, Exception ex)
         : base(httpStatus, FormatString(httpStatus, ex), ex)
      {
      }

      protected DuoBadResponseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context)
      {
      }

      /// <summary>
      /// The placeholders are swapped: httpStatus goes into the parentheses and the optional
      /// message follows. For example, 500 with an inner message "Timeout" gives "Bad responce
      /// (500); Exception received : Timeout ", and a null exception gives "Bad responce (500); ".
      /// </summary>
      private static string FormatString(int httpStatus, Exception ex)
      {
         string message = "";
         if (ex != null)
         {
            message = string.Format("Exception received : {0} ", ex.Message);
         }
         return string.Format("Bad responce ({1}); {0}", message, httpStatus);
      }
   }

   [DataContract]
   sealed class DuoCheckJson : BaseDuoJson
   {
      [DataMember(Name = "response")]
      public DuoCheckResponse Response { get; set; }
      public System.Net.HttpStatusCode HttpStatusCode { get; set; }
   }

   [DataContract(Name = "response")]
   public class DuoCheckResponse : BaseDuo
   {
      public DuoCheckResponse()
      {
      }

      /// <summary>
      /// Read as an int, so a JSON value outside the Int32 range fails deserialization.
      /// </summary>
      [DataMember(Name = "time")]
      public int Time { get; set; }
   }

   [DataContract(Name = "devices")]
   public class DuoDevice
   {
      public DuoDevice()
      {
      }

      [DataMember(Name = "capabilities")]
      public List<string> Capabilities { get; set; }

      /// <summary>
      /// Builds a new list on every read, so changes to the returned list do not affect
      /// Capabilities.
      /// </summary>
      public List<DuoCapability> CapabilitiesEnum
      {
         get
         {
            return GetListOfDuoCapability(Capabilities);
         }
      }

      [DataMember(Name = "device")]
      public string Device { get; set; }

      [DataMember(Name = "display_name")]
      public string DisplayName { get; set; }

      [DataMember(Name = "name")]
      public string Name { get; set; }

      [DataMember(Name = "number")]
      public string Number { get; set; }

      [DataMember(Name = "sms_nextcode")]
      public string SmsNextCode { get; set; }

      [DataMember(Name = "type")]
      public string Type { get; set; }

      /// <summary>
      /// Keeps the order and count of the input: each string adds exactly one entry. "auto" maps to
      /// Push, "phone" maps to Phone and "sms" maps to Sms, and any other value becomes None. For
      /// example, ["auto","mobile_otp"] gives [Push, None]. A null list gives an empty list, not
      /// null.
      /// </summary>
      List<DuoCapability> GetListOfDuoCapability(List<string> list)
      {
         List<DuoCapability> listOfDuoCapability = new List<DuoCapability>();

         if (list == null)
         {
            return listOfDuoCapability;
         }

         foreach (string el in list)
         {
            switch (el)
            {
               case "auto":
                  listOfDuoCapability.Add(DuoCapability.Push);
                  break;
               case "phone":
                  listOfDuoCapability.Add(DuoCapability.Phone);
                  break;
               case "sms":
                  listOfDuoCapability.Add(DuoCapability.Sms);
                  break;
               default:
                  listOfDuoCapability.Add(DuoCapability.None);
                  break;
            }
         }

         return listOfDuoCapability;
      }
   }

   [DataContract]
   sealed class DuoEnrollJson : BaseDuoJson
   {
      [DataMember(Name = "response")]
      public DuoEnrollResponse Response { get; set; }
      public System.Net.HttpStatusCode HttpStatusCode { get; set; }
   }

   [DataContract(Name = "response")]
   public class DuoEnrollResponse: BaseDuo
   {
      public DuoEnrollResponse()
      {
      }

      [DataMember(Name = "activation_barcode")]
      public string ActivationBarcode { get; set; }

      [DataMember(Name = "activation_code")]
      public string ActivationCode { get; set; }

      [DataMember(Name = "expiration")]
      public int Expiration { get; set; }

      [DataMember(Name = "user_id")]
      public string UserID { get; set; }

      [DataMember(Name = "username")]
      public string UserName { get; set; }
   }

   [DataContract]
   sealed class DuoEnrollStatusJson : BaseDuoJson
   {
      /// <summary>
      /// Unlike the other wrappers, here "response" is read as a plain string rather than as an
      /// object.
      /// </summary>
      [DataMember(Name = "response")]
      public string Response { get; set; }
      public System.Net.HttpStatusCode HttpStatusCode { get; set; }
   }

   [Serializable]
   public class DuoException : Exception
   {
      /// <summary>
      /// HttpStatus holds the HTTP status of the failed call; the derived exceptions pass their own
      /// status through here.
      /// </summary>
      public DuoException(int httpStatus, string message, Exception innerException)
         : base(message, innerException)
      {
         this.HttpStatus = httpStatus;
      }

      protected DuoException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info,context)
      {
      }

      public int HttpStatus { get; private set; }
   }
}
