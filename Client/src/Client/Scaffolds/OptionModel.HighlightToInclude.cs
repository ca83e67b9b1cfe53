/*
 * Exposes a group of option values to Objective-C key-value coding and bindings by passing each
 * exported property through to the object held in c243c40e8506061110f9ed0179cedfe3e. Getters read
 * from that object and fall back to a default when it is null: false for the flags, 0 for the
 * port, and null for the two path strings, whose null stored values are otherwise turned into
 * empty strings. A setter writes through only when the new value differs from the stored one. It
 * brackets the write with WillChangeValue and DidChangeValue under the exported key, then calls
 * OnPropertyChanged with the C# property name, so Cocoa observers and OnPropertyChanged receivers
 * both hear of each real change once. Every property in this partial follows that same shape.
 */
using Foundation;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The Export key is the name that Cocoa bindings and key-value observing use. It must stay
		/// identical to the strings passed to WillChangeValue and DidChangeValue in the setter, or
		/// observers of this key are not told when the value changes.
		/// </summary>
		[Export("highlightActiveTab")]
		public bool HighlightActiveTab
		{
			get
			{
				// With no backing object the flag reads as false, which a bound control cannot
				// tell apart from an option stored as false.
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.HighlightActiveTab;
            }
			set
			{
				// Comparing first makes assigning the current value a no-op, with no KVO
				// notification and no OnPropertyChanged call. A binding that writes back what it
				// just read therefore does not start another round of change handling.
				if (c243c40e8506061110f9ed0179cedfe3e.HighlightActiveTab != value)
				{
					// WillChangeValue must run before the field is written and DidChangeValue
					// after it. Observers that ask for the old value read it during the first
					// call, and an unbalanced call leaves KVO waiting for its matching half.
					WillChangeValue("highlightActiveTab");
					// The value lives only on the backing object; this class keeps no copy of its
					// own.
					c243c40e8506061110f9ed0179cedfe3e.HighlightActiveTab = value;
					DidChangeValue("highlightActiveTab");

					// Raised after DidChangeValue and with the C# name rather than the exported
					// key, so these receivers see HighlightActiveTab while Cocoa observers see
					// highlightActiveTab.
					OnPropertyChanged(nameof(HighlightActiveTab));
				}
			}
		}

		[Export("hpRGSInstallationPath")]
		public string HpRGSInstallationPath
		{
			get
			{
				// The two null cases are handled differently: a missing backing object yields
				// null, while a present object holding a null path yields an empty string.
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return default(string);
				}
				else
				{
					if (c243c40e8506061110f9ed0179cedfe3e.HpRGSInstallationPath == null)
					{
						// For example, a backing object whose HpRGSInstallationPath is null reads
						// here as "", so consumers of the present object never get null from this
						// getter.
						return string.Empty;
					}
					else
					{
						return c243c40e8506061110f9ed0179cedfe3e.HpRGSInstallationPath;
					}
				}
			}
			set
			{
				// This compares against the raw stored value, not the getter's result. With null
				// stored, assigning "" counts as a change and raises both notifications, even
				// though the getter returned "" before and after. String != compares contents, so
				// assigning an equal string held in a different instance does nothing.
				if (c243c40e8506061110f9ed0179cedfe3e.HpRGSInstallationPath != value)
				{
					WillChangeValue("hpRGSInstallationPath");
					// Null is stored as given; the empty-string substitution happens only on read.
					c243c40e8506061110f9ed0179cedfe3e.HpRGSInstallationPath = value;
					DidChangeValue("hpRGSInstallationPath");

					OnPropertyChanged(nameof(HpRGSInstallationPath));
				}
			}
		}

		[Export("httpBrowserLinkerRDMPort")]
		public int HttpBrowserLinkerRDMPort
		{
			get
			{
				// A missing backing object reads as port 0.
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(int); }

                return c243c40e8506061110f9ed0179cedfe3e.HttpBrowserLinkerRDMPort;
            }
			set
			{
				// Only a different number triggers notifications: assigning 3389 over 3389 changes
				// nothing, while going from 3389 to 3390 raises the KVO pair and OnPropertyChanged
				// once. This accessor passes any int through unchanged, so range limits, if any,
				// are not applied here.
				if (c243c40e8506061110f9ed0179cedfe3e.HttpBrowserLinkerRDMPort != value)
				{
					WillChangeValue("httpBrowserLinkerRDMPort");
					c243c40e8506061110f9ed0179cedfe3e.HttpBrowserLinkerRDMPort = value;
					DidChangeValue("httpBrowserLinkerRDMPort");

					OnPropertyChanged(nameof(HttpBrowserLinkerRDMPort));
				}
			}
		}

		[Export("hyperVInstallationPath")]
		public string HyperVInstallationPath
		{
			get
			{
				// Same null handling as HpRGSInstallationPath: a null backing object gives null,
				// and a null stored path gives "".
				if (c243c40e8506061110f9ed0179cedfe3e == null)
				{
					return default(string);
				}
				else
				{
					if (c243c40e8506061110f9ed0179cedfe3e.HyperVInstallationPath == null)
					{
						return string.Empty;
					}
					else
					{
						return c243c40e8506061110f9ed0179cedfe3e.HyperVInstallationPath;
					}
				}
			}
			set
			{
				// Assigning null when the stored path is already null is not a change. Assigning
				// null over a non-empty path is a change, and afterwards the getter reports "".
				if (c243c40e8506061110f9ed0179cedfe3e.HyperVInstallationPath != value)
				{
					WillChangeValue("hyperVInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.HyperVInstallationPath = value;
					DidChangeValue("hyperVInstallationPath");

					OnPropertyChanged(nameof(HyperVInstallationPath));
				}
			}
		}

		/// <summary>
		/// This flag and the Include...InFilter flags that follow are independent booleans. Setting
		/// one never touches another, and each raises notifications only for its own key.
		/// </summary>
		[Export("includeAddressInFilter")]
		public bool IncludeAddressInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeAddressInFilter;
            }
			set
			{
				// Toggling from true to false raises one WillChangeValue/DidChangeValue pair and
				// one OnPropertyChanged call; setting false again afterwards raises nothing.
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeAddressInFilter != value)
				{
					WillChangeValue("includeAddressInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeAddressInFilter = value;
					DidChangeValue("includeAddressInFilter");

					OnPropertyChanged(nameof(IncludeAddressInFilter));
				}
			}
		}

		[Export("includeAlternateHostInFilter")]
		public bool IncludeAlternateHostInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeAlternateHostInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeAlternateHostInFilter != value)
				{
					// A typo in only the Will or only the Did call would leave the notification
					// pair unbalanced for this key, so both strings must match each other and the
					// Export key.
					WillChangeValue("includeAlternateHostInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeAlternateHostInFilter = value;
					DidChangeValue("includeAlternateHostInFilter");

					OnPropertyChanged(nameof(IncludeAlternateHostInFilter));
				}
			}
		}

		[Export("includeCellInFilter")]
		public bool IncludeCellInFilter
		{
			get
			{
				// Reads made before the backing object is assigned report false for this option,
				// as for every other flag here.
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCellInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCellInFilter != value)
				{
					WillChangeValue("includeCellInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCellInFilter = value;
					DidChangeValue("includeCellInFilter");

					OnPropertyChanged(nameof(IncludeCellInFilter));
				}
			}
		}

		[Export("includeCityInFilter")]
		public bool IncludeCityInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCityInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCityInFilter != value)
				{
					WillChangeValue("includeCityInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCityInFilter = value;
					DidChangeValue("includeCityInFilter");

					OnPropertyChanged(nameof(IncludeCityInFilter));
				}
			}
		}

		[Export("includeCompanyInFilter")]
		public bool IncludeCompanyInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCompanyInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCompanyInFilter != value)
				{
					WillChangeValue("includeCompanyInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCompanyInFilter = value;
					DidChangeValue("includeCompanyInFilter");

					OnPropertyChanged(nameof(IncludeCompanyInFilter));
				}
			}
		}

		/// <summary>
		/// IncludeContactNameInFilter, IncludeContactReferenceInFilter and IncludeContactsInFilter
		/// each have their own key and stored field. Their near-identical names make it easy to
		/// paste the wrong key string when editing one of them.
		/// </summary>
		[Export("includeContactNameInFilter")]
		public bool IncludeContactNameInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeContactNameInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeContactNameInFilter != value)
				{
					WillChangeValue("includeContactNameInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeContactNameInFilter = value;
					DidChangeValue("includeContactNameInFilter");

					OnPropertyChanged(nameof(IncludeContactNameInFilter));
				}
			}
		}

		[Export("includeContactReferenceInFilter")]
		public bool IncludeContactReferenceInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeContactReferenceInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeContactReferenceInFilter != value)
				{
					WillChangeValue("includeContactReferenceInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeContactReferenceInFilter = value;
					DidChangeValue("includeContactReferenceInFilter");

					OnPropertyChanged(nameof(IncludeContactReferenceInFilter));
				}
			}
		}

		[Export("includeContactsInFilter")]
		public bool IncludeContactsInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeContactsInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeContactsInFilter != value)
				{
					WillChangeValue("includeContactsInFilter");
					// The key here is the plural "includeContactsInFilter", not the singular-style
					// contact keys above.
					c243c40e8506061110f9ed0179cedfe3e.IncludeContactsInFilter = value;
					DidChangeValue("includeContactsInFilter");

					OnPropertyChanged(nameof(IncludeContactsInFilter));
				}
			}
		}

		[Export("includeCountryInFilter")]
		public bool IncludeCountryInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCountryInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCountryInFilter != value)
				{
					WillChangeValue("includeCountryInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCountryInFilter = value;
					DidChangeValue("includeCountryInFilter");

					OnPropertyChanged(nameof(IncludeCountryInFilter));
				}
			}
		}

		[Export("includeCredentialsInFilter")]
		public bool IncludeCredentialsInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCredentialsInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCredentialsInFilter != value)
				{
					WillChangeValue("includeCredentialsInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCredentialsInFilter = value;
					DidChangeValue("includeCredentialsInFilter");

					OnPropertyChanged(nameof(IncludeCredentialsInFilter));
				}
			}
		}

		/// <summary>
		/// This key and "includeCustomInFilter" below share the "includeCustom" prefix, so both
		/// should be checked when editing either.
		/// </summary>
		[Export("includeCustomerNumberInFilter")]
		public bool IncludeCustomerNumberInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCustomerNumberInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCustomerNumberInFilter != value)
				{
					WillChangeValue("includeCustomerNumberInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCustomerNumberInFilter = value;
					DidChangeValue("includeCustomerNumberInFilter");

					OnPropertyChanged(nameof(IncludeCustomerNumberInFilter));
				}
			}
		}

		[Export("includeCustomInFilter")]
		public bool IncludeCustomInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeCustomInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeCustomInFilter != value)
				{
					WillChangeValue("includeCustomInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeCustomInFilter = value;
					DidChangeValue("includeCustomInFilter");

					OnPropertyChanged(nameof(IncludeCustomInFilter));
				}
			}
		}

		[Export("includeDataEntryInFilter")]
		public bool IncludeDataEntryInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeDataEntryInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeDataEntryInFilter != value)
				{
					WillChangeValue("includeDataEntryInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeDataEntryInFilter = value;
					DidChangeValue("includeDataEntryInFilter");

					OnPropertyChanged(nameof(IncludeDataEntryInFilter));
				}
			}
		}

		[Export("includeDescriptionInFilter")]
		public bool IncludeDescriptionInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeDescriptionInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeDescriptionInFilter != value)
				{
					WillChangeValue("includeDescriptionInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeDescriptionInFilter = value;
					DidChangeValue("includeDescriptionInFilter");

					OnPropertyChanged(nameof(IncludeDescriptionInFilter));
				}
			}
		}

		[Export("includeDocumentsInFilter")]
		public bool IncludeDocumentsInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeDocumentsInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeDocumentsInFilter != value)
				{
					WillChangeValue("includeDocumentsInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeDocumentsInFilter = value;
					DidChangeValue("includeDocumentsInFilter");

					OnPropertyChanged(nameof(IncludeDocumentsInFilter));
				}
			}
		}

		[Export("includeDomainInFilter")]
		public bool IncludeDomainInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeDomainInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeDomainInFilter != value)
				{
					WillChangeValue("includeDomainInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeDomainInFilter = value;
					DidChangeValue("includeDomainInFilter");

					OnPropertyChanged(nameof(IncludeDomainInFilter));
				}
			}
		}

		[Export("includeEmailInFilter")]
		public bool IncludeEmailInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeEmailInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeEmailInFilter != value)
				{
					WillChangeValue("includeEmailInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeEmailInFilter = value;
					DidChangeValue("includeEmailInFilter");

					OnPropertyChanged(nameof(IncludeEmailInFilter));
				}
			}
		}

		/// <summary>
		/// The Include...InReport flags from here on form a separate group with the same accessor
		/// shape. Expired and Expiring variants are stored separately, so turning on one does not
		/// turn on the other.
		/// </summary>
		[Export("includeExpiredEntryInReport")]
		public bool IncludeExpiredEntryInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredEntryInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredEntryInReport != value)
				{
					WillChangeValue("includeExpiredEntryInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredEntryInReport = value;
					DidChangeValue("includeExpiredEntryInReport");

					OnPropertyChanged(nameof(IncludeExpiredEntryInReport));
				}
			}
		}

		[Export("includeExpiredPassportInReport")]
		public bool IncludeExpiredPassportInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredPassportInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredPassportInReport != value)
				{
					WillChangeValue("includeExpiredPassportInReport");
					// As with the other flags, a missing backing object makes this read false even
					// if the option was previously set on an earlier backing object.
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredPassportInReport = value;
					DidChangeValue("includeExpiredPassportInReport");

					OnPropertyChanged(nameof(IncludeExpiredPassportInReport));
				}
			}
		}

		[Export("includeExpiredSoftwareRenewalInReport")]
		public bool IncludeExpiredSoftwareRenewalInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredSoftwareRenewalInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredSoftwareRenewalInReport != value)
				{
					WillChangeValue("includeExpiredSoftwareRenewalInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredSoftwareRenewalInReport = value;
					DidChangeValue("includeExpiredSoftwareRenewalInReport");

					OnPropertyChanged(nameof(IncludeExpiredSoftwareRenewalInReport));
				}
			}
		}

		[Export("includeExpiredWarrantyInReport")]
		public bool IncludeExpiredWarrantyInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredWarrantyInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredWarrantyInReport != value)
				{
					WillChangeValue("includeExpiredWarrantyInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiredWarrantyInReport = value;
					DidChangeValue("includeExpiredWarrantyInReport");

					OnPropertyChanged(nameof(IncludeExpiredWarrantyInReport));
				}
			}
		}

		/// <summary>
		/// Each of the four Expiring flags pairs by name with an Expired flag above but shares no
		/// storage or notification key with it.
		/// </summary>
		[Export("includeExpiringEntryInReport")]
		public bool IncludeExpiringEntryInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringEntryInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringEntryInReport != value)
				{
					WillChangeValue("includeExpiringEntryInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringEntryInReport = value;
					DidChangeValue("includeExpiringEntryInReport");

					OnPropertyChanged(nameof(IncludeExpiringEntryInReport));
				}
			}
		}

		[Export("includeExpiringPassportInReport")]
		public bool IncludeExpiringPassportInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringPassportInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringPassportInReport != value)
				{
					WillChangeValue("includeExpiringPassportInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringPassportInReport = value;
					DidChangeValue("includeExpiringPassportInReport");

					OnPropertyChanged(nameof(IncludeExpiringPassportInReport));
				}
			}
		}

		[Export("includeExpiringSoftwareRenewalInReport")]
		public bool IncludeExpiringSoftwareRenewalInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringSoftwareRenewalInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringSoftwareRenewalInReport != value)
				{
					WillChangeValue("includeExpiringSoftwareRenewalInReport");
					// Changing this flag notifies only for its own key; observers of
					// includeExpiredSoftwareRenewalInReport get nothing.
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringSoftwareRenewalInReport = value;
					DidChangeValue("includeExpiringSoftwareRenewalInReport");

					OnPropertyChanged(nameof(IncludeExpiringSoftwareRenewalInReport));
				}
			}
		}

		[Export("includeExpiringWarrantyInReport")]
		public bool IncludeExpiringWarrantyInReport
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringWarrantyInReport;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringWarrantyInReport != value)
				{
					WillChangeValue("includeExpiringWarrantyInReport");
					c243c40e8506061110f9ed0179cedfe3e.IncludeExpiringWarrantyInReport = value;
					DidChangeValue("includeExpiringWarrantyInReport");

					OnPropertyChanged(nameof(IncludeExpiringWarrantyInReport));
				}
			}
		}

		/// <summary>
		/// Last flag in this partial. It keeps the same order as the rest: compare,
		/// WillChangeValue, write, DidChangeValue, then OnPropertyChanged. A property added here
		/// needs that order for observers to see the old and new values correctly.
		/// </summary>
		[Export("includeFaxInFilter")]
		public bool IncludeFaxInFilter
		{
			get
			{
				if (c243c40e8506061110f9ed0179cedfe3e == null) { return default(bool); }

                return c243c40e8506061110f9ed0179cedfe3e.IncludeFaxInFilter;
            }
			set
			{
				if (c243c40e8506061110f9ed0179cedfe3e.IncludeFaxInFilter != value)
				{
					WillChangeValue("includeFaxInFilter");
					c243c40e8506061110f9ed0179cedfe3e.IncludeFaxInFilter = value;
					DidChangeValue("includeFaxInFilter");

					OnPropertyChanged(nameof(IncludeFaxInFilter));
				}
			}
		}
	}
}
