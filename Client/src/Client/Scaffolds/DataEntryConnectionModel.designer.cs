namespace Client.Scaffolds
{
	using Daldevel.RemoteDesktopManager.Business;

	public partial class DataEntryConnectionModel : global::Foundation.NSObject
	{
		[global::Foundation.Export("credentialDynamicValue")]
		public string CredentialDynamicValue
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CredentialDynamicValue ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CredentialDynamicValue != value)
				{
					WillChangeValue("credentialDynamicValue");
					c7fefcbe7046d61dcd505bb725d953fbd.CredentialDynamicValue = value;
					DidChangeValue("credentialDynamicValue");
					OnPropertyChanged("CredentialDynamicValue");
				}
			}
		}

		[global::Foundation.Export("creditCardCustomerServicePhone")]
		public string CreditCardCustomerServicePhone
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardCustomerServicePhone ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardCustomerServicePhone != value)
				{
					WillChangeValue("creditCardCustomerServicePhone");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardCustomerServicePhone = value;
					DidChangeValue("creditCardCustomerServicePhone");
					OnPropertyChanged("CreditCardCustomerServicePhone");
				}
			}
		}

		[global::Foundation.Export("creditCardExpirationMonth")]
		public string CreditCardExpirationMonth
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationMonth ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationMonth != value)
				{
					WillChangeValue("creditCardExpirationMonth");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationMonth = value;
					DidChangeValue("creditCardExpirationMonth");
					OnPropertyChanged("CreditCardExpirationMonth");
				}
			}
		}

		[global::Foundation.Export("creditCardExpirationYear")]
		public string CreditCardExpirationYear
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationYear ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationYear != value)
				{
					WillChangeValue("creditCardExpirationYear");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardExpirationYear = value;
					DidChangeValue("creditCardExpirationYear");
					OnPropertyChanged("CreditCardExpirationYear");
				}
			}
		}

		[global::Foundation.Export("creditCardHideSensitive")]
		public bool CreditCardHideSensitive
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return false;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardHideSensitive;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardHideSensitive != value)
				{
					WillChangeValue("creditCardHideSensitive");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardHideSensitive = value;
					DidChangeValue("creditCardHideSensitive");
					OnPropertyChanged("CreditCardHideSensitive");
				}
			}
		}

		[global::Foundation.Export("creditCardInternationalServicePhone")]
		public string CreditCardInternationalServicePhone
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardInternationalServicePhone ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardInternationalServicePhone != value)
				{
					WillChangeValue("creditCardInternationalServicePhone");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardInternationalServicePhone = value;
					DidChangeValue("creditCardInternationalServicePhone");
					OnPropertyChanged("CreditCardInternationalServicePhone");
				}
			}
		}

		[global::Foundation.Export("creditCardIssuingBank")]
		public string CreditCardIssuingBank
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardIssuingBank ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardIssuingBank != value)
				{
					WillChangeValue("creditCardIssuingBank");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardIssuingBank = value;
					DidChangeValue("creditCardIssuingBank");
					OnPropertyChanged("CreditCardIssuingBank");
				}
			}
		}

		[global::Foundation.Export("creditCardNumber")]
		public string CreditCardNumber
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardNumber ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardNumber != value)
				{
					WillChangeValue("creditCardNumber");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardNumber = value;
					DidChangeValue("creditCardNumber");
					OnPropertyChanged("CreditCardNumber");
				}
			}
		}

		[global::Foundation.Export("creditCardOwner")]
		public string CreditCardOwner
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardOwner ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardOwner != value)
				{
					WillChangeValue("creditCardOwner");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardOwner = value;
					DidChangeValue("creditCardOwner");
					OnPropertyChanged("CreditCardOwner");
				}
			}
		}

		[global::Foundation.Export("creditCardPassword")]
		public string CreditCardPassword
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPassword ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPassword != value)
				{
					WillChangeValue("creditCardPassword");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPassword = value;
					DidChangeValue("creditCardPassword");
					OnPropertyChanged("CreditCardPassword");
				}
			}
		}

		[global::Foundation.Export("creditCardPin")]
		public string CreditCardPin
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPin ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPin != value)
				{
					WillChangeValue("creditCardPin");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardPin = value;
					DidChangeValue("creditCardPin");
					OnPropertyChanged("CreditCardPin");
				}
			}
		}

		[global::Foundation.Export("creditCardSecureCode")]
		public string CreditCardSecureCode
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecureCode ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecureCode != value)
				{
					WillChangeValue("creditCardSecureCode");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecureCode = value;
					DidChangeValue("creditCardSecureCode");
					OnPropertyChanged("CreditCardSecureCode");
				}
			}
		}

		[global::Foundation.Export("creditCardSecurity")]
		public string CreditCardSecurity
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecurity ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecurity != value)
				{
					WillChangeValue("creditCardSecurity");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardSecurity = value;
					DidChangeValue("creditCardSecurity");
					OnPropertyChanged("CreditCardSecurity");
				}
			}
		}

		[global::Foundation.Export("creditCardType")]
		public string CreditCardType
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardType ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardType != value)
				{
					WillChangeValue("creditCardType");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardType = value;
					DidChangeValue("creditCardType");
					OnPropertyChanged("CreditCardType");
				}
			}
		}

		[global::Foundation.Export("creditCardValidFromMonth")]
		public string CreditCardValidFromMonth
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromMonth ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromMonth != value)
				{
					WillChangeValue("creditCardValidFromMonth");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromMonth = value;
					DidChangeValue("creditCardValidFromMonth");
					OnPropertyChanged("CreditCardValidFromMonth");
				}
			}
		}

		[global::Foundation.Export("creditCardValidFromYear")]
		public string CreditCardValidFromYear
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromYear ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromYear != value)
				{
					WillChangeValue("creditCardValidFromYear");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardValidFromYear = value;
					DidChangeValue("creditCardValidFromYear");
					OnPropertyChanged("CreditCardValidFromYear");
				}
			}
		}

		[global::Foundation.Export("creditCardVerifiedBy")]
		public string CreditCardVerifiedBy
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CreditCardVerifiedBy ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CreditCardVerifiedBy != value)
				{
					WillChangeValue("creditCardVerifiedBy");
					c7fefcbe7046d61dcd505bb725d953fbd.CreditCardVerifiedBy = value;
					DidChangeValue("creditCardVerifiedBy");
					OnPropertyChanged("CreditCardVerifiedBy");
				}
			}
		}

		[global::Foundation.Export("customJavaScript")]
		public string CustomJavaScript
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.CustomJavaScript ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.CustomJavaScript != value)
				{
					WillChangeValue("customJavaScript");
					c7fefcbe7046d61dcd505bb725d953fbd.CustomJavaScript = value;
					DidChangeValue("customJavaScript");
					OnPropertyChanged("CustomJavaScript");
				}
			}
		}

		[global::Foundation.Export("delayedRefreshTime")]
		public int DelayedRefreshTime
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return 0;

				return c7fefcbe7046d61dcd505bb725d953fbd.DelayedRefreshTime;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.DelayedRefreshTime != value)
				{
					WillChangeValue("delayedRefreshTime");
					c7fefcbe7046d61dcd505bb725d953fbd.DelayedRefreshTime = value;
					DidChangeValue("delayedRefreshTime");
					OnPropertyChanged("DelayedRefreshTime");
				}
			}
		}

		[global::Foundation.Export("domain")]
		public string Domain
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.Domain ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.Domain != value)
				{
					WillChangeValue("domain");
					c7fefcbe7046d61dcd505bb725d953fbd.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		[global::Foundation.Export("domainControlId")]
		public string DomainControlId
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.DomainControlId ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.DomainControlId != value)
				{
					WillChangeValue("domainControlId");
					c7fefcbe7046d61dcd505bb725d953fbd.DomainControlId = value;
					DidChangeValue("domainControlId");
					OnPropertyChanged("DomainControlId");
				}
			}
		}

		[global::Foundation.Export("domainHtmlElementName")]
		public string DomainHtmlElementName
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.DomainHtmlElementName ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.DomainHtmlElementName != value)
				{
					WillChangeValue("domainHtmlElementName");
					c7fefcbe7046d61dcd505bb725d953fbd.DomainHtmlElementName = value;
					DidChangeValue("domainHtmlElementName");
					OnPropertyChanged("DomainHtmlElementName");
				}
			}
		}

		[global::Foundation.Export("downloadUrl")]
		public string DownloadUrl
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.DownloadUrl ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.DownloadUrl != value)
				{
					WillChangeValue("downloadUrl");
					c7fefcbe7046d61dcd505bb725d953fbd.DownloadUrl = value;
					DidChangeValue("downloadUrl");
					OnPropertyChanged("DownloadUrl");
				}
			}
		}

		[global::Foundation.Export("email")]
		public string Email
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.Email ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.Email != value)
				{
					WillChangeValue("email");
					c7fefcbe7046d61dcd505bb725d953fbd.Email = value;
					DidChangeValue("email");
					OnPropertyChanged("Email");
				}
			}
		}

		[global::Foundation.Export("emailIMAPEncryptedPassword")]
		public string EmailIMAPEncryptedPassword
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPEncryptedPassword ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPEncryptedPassword != value)
				{
					WillChangeValue("emailIMAPEncryptedPassword");
					c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPEncryptedPassword = value;
					DidChangeValue("emailIMAPEncryptedPassword");
					OnPropertyChanged("EmailIMAPEncryptedPassword");
				}
			}
		}

		[global::Foundation.Export("emailIMAPHostName")]
		public string EmailIMAPHostName
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPHostName ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPHostName != value)
				{
					WillChangeValue("emailIMAPHostName");
					c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPHostName = value;
					DidChangeValue("emailIMAPHostName");
					OnPropertyChanged("EmailIMAPHostName");
				}
			}
		}

		[global::Foundation.Export("emailIMAPPassword")]
		public string EmailIMAPPassword
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return null;

				return c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPassword ?? string.Empty;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPassword != value)
				{
					WillChangeValue("emailIMAPPassword");
					c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPassword = value;
					DidChangeValue("emailIMAPPassword");
					OnPropertyChanged("EmailIMAPPassword");
				}
			}
		}

		[global::Foundation.Export("emailIMAPPort")]
		public int EmailIMAPPort
		{
			get
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd == null)
					return 0;

				return c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPort;
			}

			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPort != value)
				{
					WillChangeValue("emailIMAPPort");
					c7fefcbe7046d61dcd505bb725d953fbd.EmailIMAPPort = value;
					DidChangeValue("emailIMAPPort");
					OnPropertyChanged("EmailIMAPPort");
				}
			}
		}
	}
}
