using System;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Provides utility methods for working with credit card numbers.
    /// </summary>
    public static class CreditCardManager
    {
        #region Mastercard ranges

        /// <summary>
        /// contains the ranges supported by the mastercard networks. 
        /// More information at https://www.mastercard.us/en-us/issuers/get-support/understanding-your-bin-range.html.
        /// </summary>
        private static readonly int[][] mastercardPattern = 
        {
            new[] { 51, 55 },
            new[] { 2221, 2229 },
            new[] { 223, 229 },
            new[] { 23, 26 },
            new[] { 270, 271 },
            new[] { 2720 }
        };
        #endregion

        #region American express Ranges

        /// <summary>
        /// Each entry is either a single prefix or an inclusive {low, high} range; see
        /// MatchesRangeOrStartsWith.
        /// </summary>
        private static readonly int[][] americanExpressPattern =
        {
            new[] { 34 },
            new[] { 37 }
        };
        #endregion

        #region Maestro Ranges

        /// <summary>
        /// The single-digit entry 6 matches any number starting with 6, so every network with a 6
        /// prefix must be tested before Maestro.
        /// </summary>
        private static readonly int[][] maestroPattern =
        {
            new[] { 493698 },
            new[] { 500000, 504174 },
            new[] { 504176, 506698 },
            new[] { 506779, 508999 },
            new[] { 56, 59 },
            new[] { 63 },
            new[] { 67 },
            new[] { 6 } // Used to help for the @Luhn check. can be changes to 6012 if needed.
        };
        #endregion

        #region Visa Ranges

        /// <summary>
        /// Any number starting with 4 matches, so Elo and other 4-prefixed ranges must be tested
        /// first. Visa Electron is only told apart inside this match.
        /// </summary>
        private static readonly int[][] visaPattern =
        {
            new[] { 4 }
        };

        /// <summary>
        /// contains the ranges supported by the visa electronics networks. 
        /// More information at https://www.paypalobjects.com/marketing/web/image_server/acceptance/paypalme-visa-debit-bin-details-US.pdf.
        /// </summary>
        private static readonly int[][] visaElectronPattern =
        {
            new[] { 4026 },
            new[] { 4508 },
            new[] { 4844 },
            new[] { 4913 },
            new[] { 4917 },
            new[] { 417500 }
        };

        #endregion

        #region Diners Club Ranges

        private static readonly int[][] dinersClubPattern =
        {
            new[] { 300, 305 },
            new[] { 36 },
            new[] { 38 },
            new[] { 39 }
        };

        #endregion

        #region Discover Ranges

        private static readonly int[][] discoverPattern =
        {
            new[] { 6011 },
            new[] { 644, 649 },
            new[] { 65 }
        };

        #endregion

        #region ELO Ranges

        /// <summary>
        /// Several entries start with 4 or 6 and would otherwise be taken by Visa or by Maestro's
        /// catch-all 6. The test order in GetCreditCardType gives Elo precedence.
        /// </summary>
        private static readonly int[][] eloPattern = 
        {
            new[] { 401178 },
            new[] { 401179 },
            new[] { 438935 },
            new[] { 457631 },
            new[] { 457632 },
            new[] { 431274 },
            new[] { 451416 },
            new[] { 457393 },
            new[] { 504175 },
            new[] { 506699, 506778 },
            new[] { 509000, 509999 },
            new[] { 627780 },
            new[] { 636297 },
            new[] { 636368 },
            new[] { 650031, 650033 },
            new[] { 650035, 650051 },
            new[] { 650405, 650439 },
            new[] { 650485, 650538 },
            new[] { 650541, 650598 },
            new[] { 650700, 650718 },
            new[] { 650720, 650727 },
            new[] { 650901, 650978 },
            new[] { 651652, 651679 },
            new[] { 655000, 655019 },
            new[] { 655021, 655058 }
        };

        #endregion

        #region JCB Ranges

        private static readonly int[][] jcbPattern = 
        {
            new[] { 2131 },
            new[] { 1800 },
            new[] { 3528, 3589 }
        };

        #endregion

        #region Unionpay Ranges

        /// <summary>
        /// These start with 62 or 8. They are tested before Maestro so 62 prefixes aren't taken by
        /// its catch-all 6.
        /// </summary>
        private static readonly int[][] unionPayPattern =
        {
            new[] { 620 },
            new[] { 62100, 62182 },
            new[] { 62184, 62187 },
            new[] { 62185, 62197 },
            new[] { 62200, 62205 },
            new[] { 622010, 622999 }, 
            new[] { 622018 },
            new[] { 62207, 62209 },
            new[] { 623, 626 },
            new[] { 6270 },
            new[] { 6272 },
            new[] { 6276 },
            new[] { 627700, 627779 },
            new[] { 627781, 627799 },
            new[] { 6282, 6289 },
            new[] { 6291 },
            new[] { 6292 },
            new[] { 810 },
            new[] { 8110, 8131 },
            new[] { 8132, 8151 },
            new[] { 8152, 8163 },
            new[] { 8164, 8171 }
        };

        #endregion

        #region Hiper Ranges

        /// <summary>
        /// Single entries compare by prefix, so the eight-digit entries only match once at least
        /// eight digits are given.
        /// </summary>
        private static readonly int[][] hiperPattern =
        {
            new[] { 637095 },
            new[] { 63737423 },
            new[] { 63743358 },
            new[] { 637568 },
            new[] { 637599 },
            new[] { 637609 },
            new[] { 637612 }
        };

        #endregion

        #region Hipercard Range

        private static readonly int[][] hipercardPattern =
        {
            new[] { 606282 }
        };

        #endregion
        
        #region MIR Range

        private static readonly int[][] mirPattern =
        {
            new[] { 2200, 2204 }
        };

        #endregion

        /// <summary>
        /// Returns the credit card type that the card number starts with.
        /// </summary>
        /// <param name="cardNumberPrefix">The first 1-8 digits of a card number.</param>
        /// <param name="minLength">The minimal card number length based on the type.</param>
        /// <param name="maxLength">The maximum card number length based on the type.</param>
        /// <returns>The <see cref="T:Daldevel.RemoteDesktopManager.CreditCardType"/> that the card number matches.</returns>
        public static CreditCardType GetCreditCardType(string cardNumberPrefix, out int minLength, out int maxLength)
        {
            // These are the lengths reported for Undefined. Every return path sets both out
            // values.
            minLength = maxLength = 16;

            if (String.IsNullOrWhiteSpace(cardNumberPrefix))
                return CreditCardType.Undefined;
            
            // Non-digits are dropped so separators don't break prefix matching. Input with no
            // digits becomes empty here.
            cardNumberPrefix = Normalize(cardNumberPrefix);

            if (cardNumberPrefix.Length <= 0)
                return CreditCardType.Undefined;

            // Check if in mastercard range
            if (Matches(cardNumberPrefix, mastercardPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.MasterCard;
            }
            
            // check if in ELO Ranges. Must be done before Visa since he can get mistaken for a visa
            if (Matches(cardNumberPrefix, eloPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.Elo;
            }

            // check if in MIR range. Must be done before visa since it can get mistaken for a visa.
            // More information at: https://ru.wikipedia.org/wiki/%D0%9C%D0%98%D0%A0_(%D0%BF%D0%BB%D0%B0%D1%82%D1%91%D0%B6%D0%BD%D0%B0%D1%8F_%D1%81%D0%B8%D1%81%D1%82%D0%B5%D0%BC%D0%B0)
            if (Matches(cardNumberPrefix, mirPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.Mir;
            }

            // check if in Hiper will require to be verified before hipercard since he can get mistaken for a hipercard.
            // More information at https://en.wikipedia.org/wiki/Hiper_(credit_card)
            if (Matches(cardNumberPrefix, hiperPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.Hiper;
            }

            // check if in Hipercard
            // More information else at https://en.wikipedia.org/wiki/Hipercard
            if (Matches(cardNumberPrefix, hipercardPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.HiperCard;
            }

            // check if in American express range
            if (Matches(cardNumberPrefix, americanExpressPattern))
            {
                minLength = maxLength = 15;
                return CreditCardType.AmericanExpress;
            }

            // check if in Discover Ranges
            if (Matches(cardNumberPrefix, discoverPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.Discover;
            }

            // check if in Diners Club ranges
            if (Matches(cardNumberPrefix, dinersClubPattern))
            {
                minLength = 14;
                maxLength = 19;
                return CreditCardType.DinersClub;
            }

            // check if in JCB ranges
            if (Matches(cardNumberPrefix, jcbPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.JCB;
            }

            // check if in Unionpay ranges
            if (Matches(cardNumberPrefix, unionPayPattern))
            {
                minLength = 14;
                maxLength = 19;
                return CreditCardType.Unionpay;
            }

            // check if in Maestro ranges.
            // Must be done before Visa since it can get mistaken for a visa and before Visa electron.
            if (Matches(cardNumberPrefix, maestroPattern))
            {
                // Maestro comes after every other 6-prefixed network because its catch-all 6 would
                // swallow them.
                minLength = 12;
                maxLength = 19;
                return CreditCardType.Maestro;
            }
            
            // check if in visa Range. Must be done last since it is a really wide range.
            if (Matches(cardNumberPrefix, visaPattern))
            {
                // Check if in visa electronics ranges
                if (Matches(cardNumberPrefix, visaElectronPattern))
                {
                    // Visa Electron ranges all start with 4, so they are only tested after the
                    // Visa prefix matched. They fix the length at 16 instead of 16 to 19.
                    minLength = maxLength = 16;
                    return CreditCardType.VisaElectron;
                }

                minLength = 16;
                maxLength = 19;
                return CreditCardType.VisaCard;
            }
            
            // This is reached for digits no table claims, e.g. any number starting with 0, 7 or 9.
            return CreditCardType.Undefined;
        }

        /// <summary>
        /// Determines if a card number is valid or not.
        /// The card number can include white space and non-digit characters, which will be ignored.
        /// This validation supports card numbers on all major networks.
        /// </summary>
        /// <param name="cardNumber">The card number. Can include white space and non-digit characters.</param>
        /// <returns>The validity of the card number.</returns>
        public static CreditCardValidationResult IsValid(string cardNumber)
        {
            // Blank input is reported as Valid, so an empty field isn't flagged.
            if (String.IsNullOrWhiteSpace(cardNumber))
                return CreditCardValidationResult.Valid;

            // Lengths are compared on the digit count only, so "4111 1111 1111 1111" counts as 16.
            cardNumber = Normalize(cardNumber);

            int minLength, maxLength;
            // GetCreditCardType normalizes again; on already normalized input this changes
            // nothing.
            CreditCardType cardType = GetCreditCardType(cardNumber, out minLength, out maxLength);
            
            // If the card number was a number but unknown card type abort.Let the app handle it
            if (cardType == CreditCardType.Undefined)
                return CreditCardValidationResult.UnknownCardType;

            // Card number doesn't have enough numbers
            if (cardNumber.Length < minLength)
                return CreditCardValidationResult.NotEnoughNumbers;

            // There are too much numbers
            if (cardNumber.Length > maxLength)
                return CreditCardValidationResult.TooMuchNumbers;

            // Check if luhn algorithm returns true.
            return IsValidLuhn(cardNumber) ? CreditCardValidationResult.Valid : CreditCardValidationResult.NotMatchingWithCardtype;
        }

        /// <summary>
        /// Checks if the Luhn algorithm returns valid result.
        /// </summary>
        /// <param name="cardNumber">The card number to check.</param>
        /// <returns>The result of the Luhn algorithm.</returns>
        private static bool IsValidLuhn(string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber))
                return true;

            var multiplier = 1;
            var sum = 0;

            // Walking from the rightmost (check) digit keeps the doubling positions fixed whatever
            // the length. For example, "18" gives 8×1=8 and 1×2=2, a sum of 10, which is valid.
            for (var i = cardNumber.Length - 1; i >= 0; i--)
            {
                // This assumes only the characters 0 to 9. Callers pass normalized input.
                var digit = cardNumber[i] - '0';
                var result = multiplier * digit;

                // Simplified multiplier = 3 - multiplier used to switch the multiplier between 1 and 2.
                multiplier = multiplier == 2 ? 1 : 2;
                // This adds the digits of a doubled value, e.g. 7×2=14 gives 1+4=5. The largest is
                // 9×2=18, which gives 9, so one division covers every case.
                result = (result / 10) + (result % 10);

                sum += result;
            }

            return sum % 10 == 0;
        }

        private static bool Matches(string card, int[][] patterns)
        {
            // This is true as soon as any entry matches, so entry order within a table doesn't
            // matter. Order only matters between tables.
            return patterns.Any(pattern => MatchesRangeOrStartsWith(card, pattern));
        }

        /// <summary>
        /// A one-element pattern is a prefix and a two-element pattern is an inclusive range.
        /// </summary>
        private static bool MatchesRangeOrStartsWith(string card, int[] pattern)
        {
            // Arrays of any other length never match.
            if (pattern.Length <= 0 || pattern.Length >= 3)
                return false;

            // Range bounds are compared over as many leading digits as the lower bound has. {51,
            // 55} reads two digits, so "5412…" gives 54 and matches.
            var patternLength = pattern[0].ToString().Length;

            // A card shorter than the bound never matches, so "222" can't match {2221, 2229} yet.
            if (pattern.Length == 2)
            {
                int n;
                return
                    card.Length >= patternLength &&
                    int.TryParse(card.Substring(0, patternLength), out n) &&
                    n >= pattern[0] && n <= pattern[1];
            }

            // The entry must be fully present, so 2720 doesn't match "272".
            return card.StartsWith(pattern[0].ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes any non digit characters.
        /// </summary>
        /// <param name="cardNumber">The card number.</param>
        /// <returns>Returns a string containing only the digits of the entered credit card.</returns>
        private static string Normalize(string cardNumber)
        {
            // The input length is an upper bound for the digit count.
            var sb = new StringBuilder(cardNumber.Length);

            foreach (var c in cardNumber.Where(Char.IsDigit))
                sb.Append((char)('0' + (int)Char.GetNumericValue(c)));

            return sb.ToString();
        }
    }
}
