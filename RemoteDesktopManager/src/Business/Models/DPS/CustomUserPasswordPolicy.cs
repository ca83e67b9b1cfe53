
/*
 * Holds a password policy: a minimum length, minimum counts per character class, a password
 * template, and the usage modes for the template and for the pwned-password setting. The class
 * does no validation of these values itself.
 */
namespace Daldevel.RemoteDesktopManager.Business.Models.DPS
{
	public class CustomUserPasswordPolicy
	{
		public int PasswordMinimumLength
		{
			get;
			set;
		}

		public int PasswordMinimumLowercase
		{
			get;
			set;
		}

		public int PasswordMinimumNumeric
		{
			get;
			set;
		}

		public int PasswordMinimumSymbols
		{
			get;
			set;
		}

		public int PasswordMinimumUppercase
		{
			get;
			set;
		}

		public PasswordConfiguration PasswordTemplate
		{
			get;
			set;
		}

		public PasswordPwnedUsage PwnedUsage
		{
			get;
			set;
		}

		public PasswordComplexityTemplateUsage PasswordTemplateUsage
		{
			get;
			set;
		}
	}
}
