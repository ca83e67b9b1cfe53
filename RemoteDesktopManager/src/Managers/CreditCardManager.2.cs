/*
 * Classifies a card number by its leading digits, then checks it against that type's allowed
 * length range and the Luhn checksum. Each static table holds prefix rules. A one-element entry is
 * a literal leading-digit string; a two-element entry is an inclusive numeric range over as many
 * leading digits as its lower bound has. GetCreditCardType strips non-digits, tests the tables in
 * a fixed order and returns the first hit with its lengths. IsValid builds on that result,
 * rejecting unknown types and out-of-range lengths before running the Luhn check.
 */
using System;
using System.Linq;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class CreditCardManager
    {
        #region Patterns

        private static readonly int[][] americanExpressPattern =
        {
            new[] { 34 },
            new[] { 37 }
        };

        private static readonly int[][] dinersClubPattern =
        {
            new[] { 300, 305 },
            new[] { 36 },
            new[] { 38 },
            new[] { 39 }
        };

        private static readonly int[][] discoverPattern =
        {
            new[] { 6011 },
            new[] { 644, 649 },
            new[] { 65 }
        };

        /// <summary>
        /// These ranges overlap the Discover entry { 65 } and the Maestro entry { 6 }, and ELO is
        /// tested before both, so a number such as "650040..." is reported as ELO.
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

        private static readonly int[][] hipercardPattern =
        {
                new[] { 606282 }
        };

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

        private static readonly int[][] jcbPattern =
        {
            new[] { 2131 },
            new[] { 1800 },
            new[] { 3528, 3589 }
        };

        /// <summary>
        /// The entry { 6 } matches any number starting with 6. Every other table holding 6-prefixes
        /// is tested before this one in GetCreditCardType, so Maestro only gets what they leave.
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
                new[] { 6 }
        };

        private static readonly int[][] mastercardPattern =
        {
                new[] { 51, 55 },
                new[] { 2221, 2229 },
                new[] { 223, 229 },
                new[] { 23, 26 },
                new[] { 270, 271 },
                new[] { 2720 }
        };

        private static readonly int[][] mirPattern =
        {
                new[] { 2200, 2204 }
        };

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

        private static readonly int[][] visaElectronPattern =
        {
                new[] { 4026 },
                new[] { 4508 },
                new[] { 4844 },
                new[] { 4913 },
                new[] { 4917 },
                new[] { 417500 }
        };

        /// <summary>
        /// { 4 } matches every number starting with 4, including the Visa Electron prefixes, so the
        /// electron table is only consulted after this one has matched. ELO entries like 401178 and
        /// Maestro's 493698 are tested earlier and take precedence.
        /// </summary>
        private static readonly int[][] visaPattern =
        {
            new[] { 4 }
        };

        #endregion

        /// <summary>
        /// The prefix may be partial. A range needing more digits than are given cannot match, so
        /// "5" returns Unspecified while "54" returns MasterCard through { 51, 55 }.
        /// </summary>
        public static CreditCardType GetCreditCardType(string cardNumberPrefix, out int minLength, out int maxLength)
        {
            // These defaults remain when the result is Unspecified, so callers always receive both
            // lengths.
            minLength = maxLength = 16;

            if (string.IsNullOrWhiteSpace(cardNumberPrefix))
                return CreditCardType.Unspecified;

            // Separators are dropped here, so "5412 75-12" is matched as "54127512".
            cardNumberPrefix = Normalize(cardNumberPrefix);

            // Input made only of non-digits, such as "--", is empty after normalizing.
            if (cardNumberPrefix.Length <= 0)
                return CreditCardType.Unspecified;

            // The first matching table wins, so this order decides overlapping prefixes.
            if (Matches(cardNumberPrefix, mastercardPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.MasterCard;
            }

            if (Matches(cardNumberPrefix, eloPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.ELO;
            }

            if (Matches(cardNumberPrefix, mirPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.MIR;
            }

            if (Matches(cardNumberPrefix, hiperPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.Hiper;
            }

            if (Matches(cardNumberPrefix, hipercardPattern))
            {
                minLength = maxLength = 16;
                return CreditCardType.HiperCard;
            }

            if (Matches(cardNumberPrefix, americanExpressPattern))
            {
                minLength = maxLength = 15;
                return CreditCardType.AmericanExpress;
            }

            if (Matches(cardNumberPrefix, discoverPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.Discover;
            }

            if (Matches(cardNumberPrefix, dinersClubPattern))
            {
                minLength = 14;
                maxLength = 19;
                return CreditCardType.DinersClub;
            }

            if (Matches(cardNumberPrefix, jcbPattern))
            {
                minLength = 16;
                maxLength = 19;
                return CreditCardType.JCB;
            }

            if (Matches(cardNumberPrefix, unionPayPattern))
            {
                minLength = 14;
                maxLength = 19;
                return CreditCardType.UnionPay;
            }

            if (Matches(cardNumberPrefix, maestroPattern))
            {
                minLength = 12;
                maxLength = 19;
                return CreditCardType.Maestro;
            }

            if (Matches(cardNumberPrefix, visaPattern))
            {
                // Electron prefixes get a fixed length of 16, while other Visa numbers allow 16 to
                // 19.
                if (Matches(cardNumberPrefix, visaElectronPattern))
                {
                    minLength = maxLength = 16;
                    return CreditCardType.VisaElectron;
                }

                minLength = 16;
                maxLength = 19;
                return CreditCardType.Visa;
            }

            return CreditCardType.Unspecified;
        }

        /// <summary>
        /// Returns the validation result of the credit card number
        /// </summary>
        public static CreditCardValidationResult IsValid(string cardNumber)
        {
            // Blank input is reported as Valid without any type, length or checksum test.
            if (string.IsNullOrWhiteSpace(cardNumber))
                return CreditCardValidationResult.Valid;

            cardNumber = Normalize(cardNumber);

            // GetCreditCardType also supplies the length bounds. A number matching no table is
            // Unknown whatever its checksum.
            if (GetCreditCardType(cardNumber, out var minLength, out var maxLength) == CreditCardType.Unspecified)
                return CreditCardValidationResult.Unknown;

            if (cardNumber.Length < minLength)
                return CreditCardValidationResult.TooShort;

            if (cardNumber.Length > maxLength)
                return CreditCardValidationResult.TooLong;

            if (IsValidLuhn(cardNumber))
                return CreditCardValidationResult.Valid;

            return CreditCardValidationResult.InvalidLuhn;
        }

        /// <summary>
        /// Walks the digits from the rightmost one, multiplying alternately by 1 and 2, and adds
        /// the digit sums of the products. Example: for "18", 8×1 gives 8 and 1×2 gives 2, so the
        /// sum is 10 and the number passes. An empty string passes.
        /// </summary>
        private static bool IsValidLuhn(string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber))
                return true;

            var mul = 1;
            var sum = 0;

            for (var i = cardNumber.Length - 1; i >= 0; i--)
            {
                var tproduct = (cardNumber[i] - '0') * mul; // convert from ASCII to integer value
                mul = mul == 1 ? 2 : 1; // set the multiplier to either 1 or 2
                // A product is at most 9×2 = 18, so tens plus units gives its digit sum: 7×2 = 14
                // contributes 1 + 4 = 5.
                tproduct = (tproduct / 10) + (tproduct % 10); //Breaking the product into digits
                sum += tproduct; //adding the product
            }

            return sum % 10 == 0;
        }

        private static bool Matches(string card, int[][] patterns)
        {
            // A table with no entries never matches.
            return patterns.Any(pattern => MatchesRangeOrStartsWith(card, pattern));
        }

        private static bool MatchesRangeOrStartsWith(string card, int[] pattern)
        {
            // Entries with zero or more than two values never match.
            if (pattern.Length <= 0 || pattern.Length >= 3)
                return false;

            var patternLength = pattern[0].ToString().Length;

            // Example: for "5412..." and { 51, 55 }, the lower bound has 2 digits, so "54" is
            // parsed and found inside 51–55. A card shorter than the bound's digit count fails the
            // length test instead of throwing in Substring.
            if (pattern.Length == 2) // range
                return card.Length >= patternLength && int.TryParse(card.Substring(0, patternLength), out var cardValue) && cardValue >= pattern[0] && cardValue <= pattern[1];

            // A single value is compared as text, so { 6011 } matches any number beginning "6011".
            return card.StartsWith(pattern[0].ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private static string Normalize(string cardNumber)
        {
            // Keeps only the characters char.IsDigit accepts, dropping spaces, dashes and letters.
            var sb = new StringBuilder(cardNumber.Length);

            foreach (var c in cardNumber.Where(char.IsDigit))
                sb.Append(c);

            return sb.ToString();
        }
    }
}
