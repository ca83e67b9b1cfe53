/*
 * Runs the advanced connection search and manages saved searches. It holds a fixed registry of
 * search descriptors and keeps saved searches in
 * OptionManager.Options.SavedSearchItemParametersList, where it creates, edits, imports and
 * exports them. Search filters an engine's connections against a SearchItemParameters, normally by
 * combining every SearchItemData with one logical operator. When OverrideLogicalOperator is set, a
 * typed condition is used instead. StripUnknownConditionCharacters and InterpretCondition produce
 * a braced form such as {1}&&{2}, MakeConditionReadable turns that into tokens, and SearchOverride
 * hands the tokens to Search. For each connection, Execute folds every parenthesised group into a
 * T or F token, and ExecuteCondition then reduces the flat list from left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class AdvancedSearchManager
    {
        /// <summary>
        /// One descriptor per search item type. It is filled only by the static constructor and not
        /// changed elsewhere in this class. GetDescriptor scans it in insertion order.
        /// </summary>
        private static readonly List<SearchDescriptor> descriptors;
       
        static AdvancedSearchManager()
        {

            // Registers 27 descriptors. This order is the order Descriptors returns and the order
            // GetDescriptor searches, so if two descriptors shared a SearchItemType, the earlier
            // one would win.
            descriptors = new List<SearchDescriptor>();
            descriptors.Add(new SearchNameDescriptor());
            descriptors.Add(new SearchDescriptionDescriptor());
            descriptors.Add(new SearchConnectionTypeDescriptor());
            descriptors.Add(new SearchStatusDescriptor());
            descriptors.Add(new SearchOSDescriptor());
            descriptors.Add(new SearchHostDescriptor());
            descriptors.Add(new SearchUrlDescriptor());
            descriptors.Add(new SearchPasswordStrengthDescriptor());
            descriptors.Add(new SearchLastUpdateDateDescriptor());
            descriptors.Add(new SearchCreationDateDescriptor());
            descriptors.Add(new SearchGroupDescriptor());
            descriptors.Add(new SearchIsFavoriteDescriptor());
            descriptors.Add(new SearchUsernameDescriptor());
            descriptors.Add(new SearchDomainDescriptor());
            descriptors.Add(new SearchCustomFieldDescriptor());
            descriptors.Add(new SearchKeywordDescriptor());
            descriptors.Add(new SearchContactReferenceDescriptor());
            descriptors.Add(new SearchServerRoleDescriptor());
            descriptors.Add(new SearchSerialNumberDescriptor());
            descriptors.Add(new SearchVersionDescriptor());
            descriptors.Add(new SearchMacAddressDescriptor());
            descriptors.Add(new SearchIPAddressDescriptor());
            descriptors.Add(new SearchSoftwareDescriptor());
            descriptors.Add(new SearchPONumberDescriptor());
            descriptors.Add(new SearchAccoutingNumberDescriptor());
            descriptors.Add(new SearchInvoiceNumberDescriptor());
            descriptors.Add(new SearchServiceTagDescriptor());

        }

        /// <summary>
        /// Returns a new array on each call, so callers cannot change the registry; the descriptor
        /// objects themselves are the same instances.
        /// </summary>
        public static SearchDescriptor[] Descriptors => descriptors.ToArray();

        public static bool ResolveVariable { get; set; }

        /// <summary>
        /// Stamps the name and description onto the given object and appends that same instance
        /// with no duplicate-name check. Callers that want unique names must check
        /// IsSearchParametersExists first.
        /// </summary>
        public static void CreateSearchParameters(SearchItemParameters searchItemParameters, string name, string description)
        {
            searchItemParameters.Name = name;
            searchItemParameters.Description = description;
            OptionManager.Options.SavedSearchItemParametersList.Add(searchItemParameters);
        }

        /// <summary>
        /// Replaces a saved search at its existing list position. The slot is found by the old
        /// object's Name, or by the new name when the old Name is null; the first match wins. On
        /// success the renamed new object fills the slot and is returned. When nothing matches, the
        /// list is left unchanged and a fresh empty SearchItemParameters is returned rather than
        /// null.
        /// </summary>
        public static SearchItemParameters EditSavedSearch(SearchItemParameters searchItemParameters, SearchItemParameters newSearchItemParameters, string name, string description)
        {
            var savedSearchList = OptionManager.Options.SavedSearchItemParametersList;
            int index;
            if (searchItemParameters.Name != null)
                index = savedSearchList.FindIndex(parameters => parameters != null && parameters.Name == searchItemParameters.Name);
            else
                index = savedSearchList.FindIndex(parameters => parameters != null && parameters.Name == name);

            if (index != -1)
            {
                newSearchItemParameters.Name = name;
                newSearchItemParameters.Description = description;
                savedSearchList[index] = newSearchItemParameters;
                return newSearchItemParameters;
            }

            return new SearchItemParameters();
        }

        /// <summary>
        /// Evaluates a typed condition with parentheses for one connection. userCondition is the
        /// tokens joined into one string, and callStack is the token list. Each outermost group is
        /// collected as a substring, evaluated by a recursive call, and replaced in a copy of the
        /// list by a single T or F. Trace for "(1&amp;2)|3" with tokens
        /// ["(","1","&amp;","2",")","|","3"]: the group spans characters 0 to 4, the recursive call
        /// evaluates "1&amp;2", and the copy becomes ["T","|","3"].
        /// </summary>
        public static bool Execute(string userCondition, SearchItemParameters parameters, Connection connection, List<string> callStack)
        {
            bool conditionFound = false;
            bool inParenthesis = false;
            bool parenthesisFound = false;
            bool moveIndex = false;
            // shift counts how many list positions earlier groups have removed. A group covering
            // count+1 positions becomes one token, so later character indices move left by count.
            int shift = 0;
            int openingParenthesisIndex = -1;
            int closingParenthesisIndex = 0;
            int numberOfOpeningParenthesis = 0;
            int numberOfClosingParenthesis = 0;
            string subUserCondition = string.Empty;
            char[] chars = userCondition.ToCharArray();

            // A copy is needed because this method and ExecuteCondition shorten the list in place,
            // while Search passes the same list for every connection.
            var callStackCopy = new List<string>();
            callStackCopy.AddRange(callStack);

            for (var index = 0; index < chars.Length; index++)
            {
                if (chars[index] == '(')
                {
                    numberOfOpeningParenthesis++;

                    inParenthesis = true;

                    // Only the first '(' of a group sets its start; nested ones stay part of the
                    // group's text.
                    openingParenthesisIndex = openingParenthesisIndex == -1 ? index : openingParenthesisIndex;
                }

                if (chars[index] == ')')
                {
                    numberOfClosingParenthesis++;

                    // A group is complete only when the closings catch up with the openings. The
                    // counters are never reset, which still works because they are equal at every
                    // outermost close.
                    parenthesisFound = numberOfOpeningParenthesis == numberOfClosingParenthesis;

                    // Collection stops at the outermost ')' but continues past an inner ')', which
                    // stays in the substring for the recursive call.
                    conditionFound = !parenthesisFound;

                    closingParenthesisIndex = parenthesisFound ? index : 0;
                }

                if (conditionFound)
                    subUserCondition += ((chars[index] != '(' || numberOfOpeningParenthesis > 1)) ? chars[index].ToString() : string.Empty;

                // Collection is switched on only after the current character has been handled, so
                // the collected text starts with the first character inside the group.
                if (inParenthesis)
                {
                    inParenthesis = false;
                    conditionFound = true;
                }

                if (parenthesisFound)
                {
                    // Rebuilds the whole string as one-character tokens, so the recursive call
                    // receives the group's inside as characters rather than the caller's tokens.
                    var currentCondition = new List<string>();
                    //Creates List array for the current condition
                    foreach (var c in chars)
                    {
                        currentCondition.Add(c.ToString());
                    }
                    // Get range of analysed characters
                    int count = closingParenthesisIndex - openingParenthesisIndex;
                    // count is the distance from '(' to ')', so GetRange(open+1, count-1) covers
                    // exactly the characters between them; for "(1&2)|3", count is 4 and the range
                    // is characters 1 to 3.
                    bool result = Execute(subUserCondition, parameters, connection, currentCondition.GetRange(openingParenthesisIndex + 1, count - 1));

                    // This is done to make sure the opening parenthesis index and closing paranthesis index are the same if a parenthesis had been previously calculated
                    if (moveIndex)
                    {
                        // Maps the group's character positions onto the already shortened list. In
                        // "(1&2)|(3&4)", after the first group becomes one token, shift is 4, so
                        // the second '(' at character 6 sits at list position 2.
                        openingParenthesisIndex -= shift;
                        closingParenthesisIndex -= shift;
                    }

                    //remove from previously analysed until closing parenthesis index
                    callStackCopy.RemoveRange(openingParenthesisIndex, count + 1);
                    // Insert T or F at the index of the first opening parenthesis

                    callStackCopy.Insert(openingParenthesisIndex, result ? "T" : "F");

                    // Must be set to true in every condition or the program will loop infinitely if only 2 conditions are present and uses parentheses
                    moveIndex = true;
                    // Adding shift back undoes the mapping above, so scanning resumes after the
                    // group's ')' in the original string; the loop's own increment then also
                    // passes over the next character without examining it.
                    index = closingParenthesisIndex + shift + 1;
                    // Grows only after use, so the next group is mapped by the total removed so
                    // far.
                    shift += count;

                    //reset string to empty because the current parenthesis has been parsed
                    subUserCondition = string.Empty;
                    parenthesisFound = false;

                    // Reset so that the next '(' starts a new group.
                    openingParenthesisIndex = -1;

                }
            }

            // With every group folded into T or F, the remaining flat list is evaluated from left
            // to right.
            return ExecuteCondition(callStackCopy, connection, parameters);
        }

        /// <summary>
        /// Reduces a token list in place, one left-hand triple at a time, until a single T or F is
        /// left. Other tokens are 1-based condition numbers into parameters.Data, or the operators
        /// "|" and "&amp;". There is no operator precedence, so evaluation runs strictly left to
        /// right. For example, ["1","&amp;","2","|","3"] becomes ["T","|","3"] and then ["T"]. The
        /// list must hold at least three tokens unless it holds a single token.
        /// </summary>
        public static bool ExecuteCondition(List<string> expression, Connection connection, SearchItemParameters parameters)
        {
            // Set only when the list is down to one token; this ends the loop.
            bool isParanthesisFound = false;

            // A single condition number is evaluated directly. The pattern matches any token
            // containing T or F, which separates result tokens from condition numbers and
            // operators.
            if (expression.Count == 1 && !Regex.IsMatch(expression.ElementAt(0), "[T]|[F]"))
                return parameters.Data[int.Parse(expression.ElementAt(0)) - 1].IsIncluded(connection);

            while (true)
            {
                // Both operands are still condition numbers. When the first token is already T or
                // F, the && stops before index 2 is read, so a one-token list reaches the else
                // branch without error.
                if (!(Regex.IsMatch(expression.ElementAt(0), "[T]|[F]")) && (!(Regex.IsMatch(expression.ElementAt(2), "[T]|[F]"))))
                {
                    // Any operator other than "|" is treated as AND.
                    if (expression.ElementAt(1) == "|")
                    {
                        // || and && short-circuit here, so the second condition's IsIncluded is
                        // not called once the first one decides the result.
                        if (parameters.Data[int.Parse(expression.ElementAt(0)) - 1].IsIncluded(connection) || parameters.Data[int.Parse(expression.ElementAt(2)) - 1].IsIncluded(connection))
                        {
                            // The triple is replaced by its result so the next triple starts at
                            // index 0; ["1","|","2","&","3"] becomes ["T","&","3"] when condition
                            // 1 or 2 matches.
                            expression.RemoveRange(0, 3);
                            expression.Insert(0, "T");
                        }
                        else
                        {
                            expression.RemoveRange(0, 3);
                            expression.Insert(0, "F");
                        }
                    }
                    else
                    {
                        if (parameters.Data[int.Parse(expression.ElementAt(0)) - 1].IsIncluded(connection) && parameters.Data[int.Parse(expression.ElementAt(2)) - 1].IsIncluded(connection))
                        {
                            expression.RemoveRange(0, 3);
                            expression.Insert(0, "T");

                        }
                        else
                        {
                            expression.RemoveRange(0, 3);
                            expression.Insert(0, "F");
                        }
                    }
                }
                else
                {
                    // A single remaining T or F is the final result.
                    if (expression.Count == 1)
                        isParanthesisFound = true;
                    else if (Regex.IsMatch(expression.ElementAt(2), "[T]|[F]"))
                    {
                        // Both sides are already results, so no IsIncluded call is made.
                        if (Regex.IsMatch(expression.ElementAt(0), "[T]|[F]"))
                        {
                            if (expression.ElementAt(1) == "|")
                            {
                                if (expression.ElementAt(0) == "T")
                                {
                                    // Inserting first shifts the old triple to positions 1 to 3,
                                    // so RemoveRange(1, 3) drops it and leaves the new token in
                                    // front.
                                    expression.Insert(0, "T");
                                    expression.RemoveRange(1, 3);
                                }
                                else if (expression.ElementAt(2) == "T")
                                {
                                    expression.Insert(0, "T");
                                    expression.RemoveRange(1, 3);
                                }
                                else
                                {
                                    expression.Insert(0, "F");
                                    expression.RemoveRange(1, 3);
                                }
                            }

                            else if (expression.ElementAt(0) == "T" && expression.ElementAt(2) == "T")
                            {
                                expression.Insert(0, "T");
                                expression.RemoveRange(1, 3);
                            }
                            else
                            {
                                expression.Insert(0, "F");
                                expression.RemoveRange(1, 3);
                            }
                        }
                        else
                        {
                            // The left side is a condition number and the right side a result. For
                            // OR, a T on the right decides alone, so the left condition is
                            // evaluated only when the right is F.
                            if (expression.ElementAt(1) == "|")
                            {
                                if (expression.ElementAt(2) == "T")
                                {
                                    expression.Insert(0, "T");
                                    expression.RemoveRange(1, 3);
                                }
                                else
                                {
                                    expression.Insert(0, parameters.Data[int.Parse(expression.ElementAt(0)) - 1].IsIncluded(connection) ? "T" : "F");
                                    expression.RemoveRange(1, 3);
                                }
                            }
                            else
                            {
                                // For AND, the left condition is evaluated first, even when the
                                // right side is F.
                                expression.Insert(0, parameters.Data[int.Parse(expression.ElementAt(0)) - 1].IsIncluded(connection) && expression.ElementAt(2) == "T" ? "T" : "F");
                                expression.RemoveRange(1, 3);
                            }
                        }
                    }
                    else
                    {
                        // The left side is a result and the right side a condition number. The
                        // right condition is evaluated only when the left does not decide: T
                        // decides for OR and F decides for AND.
                        if (expression.ElementAt(1) == "|")
                        {
                            if (expression.ElementAt(0) == "T")
                            {
                                expression.Insert(0, "T");
                                expression.RemoveRange(1, 3);
                            }
                            else
                            {
                                bool isIncluded = parameters.Data[int.Parse(expression.ElementAt(2)) - 1].IsIncluded(connection);
                                expression.Insert(0, isIncluded ? "T" : "F");
                                expression.RemoveRange(1, 3);
                            }
                        }
                        else
                        {
                            if (expression.ElementAt(0) == "T")
                            {
                                bool isIncluded = parameters.Data[int.Parse(expression.ElementAt(2)) - 1].IsIncluded(connection);
                                expression.Insert(0, isIncluded ? "T" : "F");
                                expression.RemoveRange(1, 3);
                            }
                            else
                            {
                                expression.Insert(0, "F");
                                expression.RemoveRange(1, 3);
                            }
                        }
                    }
                }

                // Each pass turns three tokens into one, so a well-formed list of 2n+1 tokens
                // needs n passes, plus one more that finds a single token and returns.
                if (!isParanthesisFound) continue;
                return expression.ElementAt(0) == "T";
            }
        }

        /// <summary>
        /// Writes the given array as it is; a null path returns without writing anything.
        /// </summary>
        public static void ExportSearchParameters(string path, SearchItemParameters[] searchItemParameters)
        {
            if (path == null)
                return;
            SerializationManager.SaveObjectToFile(path, searchItemParameters);
        }

        /// <summary>
        /// Linear scan of the registry. Returns null for a type with no registered descriptor, so
        /// callers must handle null.
        /// </summary>
        public static SearchDescriptor GetDescriptor(SearchItemType searchItemType)
        {
            foreach (SearchDescriptor descriptor in descriptors)
            {
                if (descriptor.SearchItemType == searchItemType)
                    return descriptor;
            }
            return null;
        }

        /// <summary>
        /// Merges saved searches from a file into the saved list. New names are appended; for an
        /// existing name the user is asked whether to replace it, and some answers carry over to
        /// later items. Cancel stops the loop, but items already merged stay in the list. Any
        /// exception from loading or merging is logged and shown as an error message rather than
        /// thrown.
        /// </summary>
        public static void ImportSearchParameters(string path)
        {
            try
            {
                var searchItemParametersList =
                    SerializationManager.LoadObjectFromFile(path, typeof(SearchItemParameters[])) as SearchItemParameters[];
                // A file that does not hold a SearchItemParameters array is ignored without a
                // message.
                if (searchItemParametersList == null)
                    return;
                // Starts as Yes so the first existing name triggers a question. It only becomes
                // lasting once AlwaysOverride or AlwaysDoNotOverride is chosen.
                var overrideMessageAction = OverrideMessageAction.Yes;
                foreach (var searchItemParameter in searchItemParametersList)
                {
                    // With AlwaysOverride the question is skipped and the item goes straight to
                    // replacement below.
                    if (overrideMessageAction != OverrideMessageAction.AlwaysOverride && IsSearchParametersExists(searchItemParameter.Name))
                    {
                        if (overrideMessageAction == OverrideMessageAction.AlwaysDoNotOverride)
                            continue;

                        overrideMessageAction = ShowImportOverrideConfirmationMessage(searchItemParameter);

                        // Yes and AlwaysOverride are not listed, so they fall through to
                        // replacement; AlwaysOverride also suppresses questions for later items.
                        switch (overrideMessageAction)
                        {
                            case OverrideMessageAction.No:
                                continue;
                            case OverrideMessageAction.AlwaysDoNotOverride:
                                continue;
                            case OverrideMessageAction.Cancel:
                                return;
                        }
                    }

                    // Existence is checked again because the replace path above falls through to
                    // here.
                    if (IsSearchParametersExists(searchItemParameter.Name))
                    {
                        // Passes the stored object so that EditSavedSearch finds its slot by name
                        // and puts the imported object there, keeping its list position.
                        EditSavedSearch(
                        OptionManager.Options.SavedSearchItemParametersList.Find(s => s != null && s.Name == searchItemParameter.Name),
                         searchItemParameter, searchItemParameter.Name, searchItemParameter.Description);
                    }
                    else
                    {
                        OptionManager.Options.SavedSearchItemParametersList.Add(searchItemParameter);
                    }
                }
            }
            catch (Exception ex)
            {
                // Load errors and errors during merging are handled alike; items merged before the
                // error stay in the list.
                LogManager.LogError(ex);
                UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData);
            }
        }

        /// <summary>
        /// Validates the stripped expression with a state machine and returns it together with the
        /// remaining parenthesis depth. Any character that is not expected at its position is
        /// silently dropped. An unknown condition number, unbalanced parentheses, or an ending
        /// other than '}' or ')' makes it return an empty string. The digits of a number are
        /// checked together, so only existing condition IDs can pass.
        /// </summary>
        public static (string, int) InterpretCondition(string stripedCondition, int[] existingConditionsID)
        {
            // Null or empty input gives an empty string and depth 0.
            if (stripedCondition.IsNullOrEmpty())
                return (string.Empty, 0);

            var result = string.Empty;
            var conditionCount = 0;
            int parenthesisCount = 0;

            // The starting state is chosen so that the first character always matches it, although
            // a leading digit must still be an existing ID. After one '|', the state
            // ConditionSeparatorAnd accepts only a second '|'; after one '&', ConditionSeparatorOr
            // accepts only a second '&'. Operators must therefore be written doubled.
            ExpectedNextCharacter expectedCharacter = char.Parse(stripedCondition.Substring(0, 1)) switch
            {
                '(' => ExpectedNextCharacter.OpeningBracket,
                ')' => ExpectedNextCharacter.ClosingBracket,
                '{' => ExpectedNextCharacter.OpeningBraces,
                '}' => ExpectedNextCharacter.ClosingBraces,
                '|' => ExpectedNextCharacter.ConditionSeparatorAnd,
                '&' => ExpectedNextCharacter.ConditionSeparatorOr,
                _ => ExpectedNextCharacter.Number
            };

            foreach (var stringChar in stripedCondition)
            {
                switch (stringChar)
                {
                    // '(' part of current condition
                    case '(' when expectedCharacter is ExpectedNextCharacter.OpeningBracket:
                    // '(' is accepted at the start, after another '(' or after a doubled operator.
                    // It raises the depth, and then a further '(' or a '{' is expected.
                    case '(' when expectedCharacter is ExpectedNextCharacter.OpeningBraces:
                        result += stringChar;
                        parenthesisCount++;
                        expectedCharacter = ExpectedNextCharacter.OpeningBraces;
                        break;
                    // ')' part of current condition
                    case ')' when expectedCharacter is ExpectedNextCharacter.ClosingBracket:
                    case ')' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorEnd:
                    // ')' is accepted after '}' or another ')'. It lowers the depth, and the next
                    // state accepts ')', '{', '|' or '&'.
                    case ')' when expectedCharacter is ExpectedNextCharacter.ConditionSeparator:
                        result += stringChar;
                        parenthesisCount--;
                        expectedCharacter = ExpectedNextCharacter.ConditionSeparatorEnd;
                        break;
                    // '{' part of current condition
                    case '{' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorEnd:
                    // '{' opens a condition number. It is accepted at the start, after '(', after
                    // a doubled operator, or after ')'.
                    case '{' when expectedCharacter is ExpectedNextCharacter.OpeningBraces:
                        result += stringChar;
                        expectedCharacter = ExpectedNextCharacter.Number;
                        break;
                    // '}' part of current condition
                    case '}' when expectedCharacter is ExpectedNextCharacter.ClosingBraces:
                    // '}' is accepted only after at least one digit, or as the very first
                    // character. After it, ')', '|' or '&' may follow.
                    case '}' when expectedCharacter is ExpectedNextCharacter.NumberOrClosingBraces:
                        result += stringChar;
                        expectedCharacter = ExpectedNextCharacter.ConditionSeparator;
                        break;
                    // '|' part of current condition
                    case '|' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorAnd:
                    case '|' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorEnd:
                    case '|' when expectedCharacter is ExpectedNextCharacter.ConditionSeparator:
                        result += stringChar;
                        // conditionCount counts operator characters, and the second one completes
                        // the operator. In "{1}|&{2}", the '&' and everything after it are dropped
                        // because only a second '|' is accepted, so the result ends in '|' and an
                        // empty string is returned.
                        conditionCount++;

                        if (conditionCount == 2)
                        {
                            expectedCharacter = ExpectedNextCharacter.OpeningBraces;
                            conditionCount = 0;
                        }
                        else
                        {
                            expectedCharacter = ExpectedNextCharacter.ConditionSeparatorAnd;
                        }

                        break;
                    // '&' part of current condition
                    case '&' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorOr:
                    case '&' when expectedCharacter is ExpectedNextCharacter.ConditionSeparatorEnd:
                    case '&' when expectedCharacter is ExpectedNextCharacter.ConditionSeparator:

                        result += stringChar;
                        conditionCount++;

                        if (conditionCount == 2)
                        {
                            expectedCharacter = ExpectedNextCharacter.OpeningBraces;
                            conditionCount = 0;
                        }
                        else
                        {
                            expectedCharacter = ExpectedNextCharacter.ConditionSeparatorOr;
                        }

                        break;
                    // characters not expected at this position are ignored
                    case '(':
                    case ')':
                    case '{':
                    case '}':
                    case '|':
                    case '&':
                        break;
                    // any other character is interpreted as a condition number
                    default:

                        // Check if the number is an existing condition / return error if not
                        if (!existingConditionsID.Contains(int.Parse(Regex.Match(result + stringChar, @"\d+$").Value)))
                            return (string.Empty, 0);

                        // The ID test above runs before the state test, so an unknown number fails
                        // the whole input even where its digit would be dropped. It reads the
                        // trailing digits of the result plus this character: for "{12}" it checks
                        // ID 1 at the '1' and ID 12 at the '2', so every leading part of a number
                        // must also exist. This branch expects a digit, as left by
                        // StripUnknownConditionCharacters.
                        if (expectedCharacter is ExpectedNextCharacter.Number or ExpectedNextCharacter.NumberOrClosingBraces)
                        {
                            result += stringChar;
                            expectedCharacter = ExpectedNextCharacter.NumberOrClosingBraces;
                        }

                        break;
                }
            }

            // A valid result ends in '}' or ')' with balanced parentheses, so its returned depth
            // is 0. On this failure the depth is still returned, and a non-zero value shows
            // unbalanced parentheses.
            return (result.EndsWith('}') || result.EndsWith(')')) && parenthesisCount == 0 ? (result, parenthesisCount) : (string.Empty, parenthesisCount);
        }

        /// <summary>
        /// Compares names exactly and case-sensitively against SavedSearchItemParametersArray; a
        /// null name matches a saved item whose name is null.
        /// </summary>
        public static bool IsSearchParametersExists(string name)
        {
            foreach (SearchItemParameters searchItemParameters in OptionManager.Options.SavedSearchItemParametersArray)
            {
                if (searchItemParameters.Name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a condition such as "({1}&amp;&amp;{23})" into the tokens ["(", "1", "&amp;",
        /// "23", ")"]. Braces are dropped, each operator becomes one token, and consecutive digits
        /// form one number; any other character returns null. The digit lookahead reads the next
        /// character, so the input must not end in a digit; InterpretCondition's output ends in '}'
        /// or ')'.
        /// </summary>
        public static List<string> MakeConditionReadable(string unreadableCondition)
        {
            var condition = string.Empty;
            char[] chars = unreadableCondition.ToCharArray();
            var conditions = new List<string>();

            for (var index = 0; index < chars.Length; index++)
            {
                switch (chars[index])
                {

                    case '{':
                        continue;
                    case '}':
                        continue;
                    case '(':
                        conditions.Add("(");
                        continue;
                    case ')':
                        conditions.Add(")");
                        continue;
                    case '|':
                        conditions.Add("|");
                        // Skips the second character of the doubled operator without checking it.
                        index++;
                        continue;
                    case '&':
                        conditions.Add("&");
                        index++;
                        continue;
                    case '\'':
                        // An apostrophe leaves the switch and then fails the digit test below, so
                        // it returns null like any other unknown character.
                        break;
                }

                if (!Regex.IsMatch(chars[index].ToString(), @"\d"))
                    return null;

                condition += chars[index];

                // Collection continues while the next character is a digit; the number is emitted
                // at its last digit.
                if (char.IsDigit(chars[index + 1])) continue;

                conditions.Add(condition);
                condition = string.Empty;
            }

            return conditions;
        }

        /// <summary>
        /// Returns the connections that match, taken from the given engine or from the current UI
        /// engine when none is given. Each connection's sorted children are examined before the
        /// connection itself, unless the mode ignores sub-connections. Children are always tested
        /// with the plain per-operator check, even when OverrideLogicalOperator is set; only the
        /// connections in engine.Connections use the typed condition.
        /// </summary>
        public static Connection[] Search(SearchItemParameters parameters, List<string> readableCondition = null, ConnectionEngine engine = null)
        {
            var result = new List<Connection>();

            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            var connections = engine.Connections;
            foreach (Connection connection in connections)
            {

                if (parameters.SubConnectionMode != SearchItemSubConnectionMode.SearchInMainConnectionAndIgnoreSubConnections)
                {
                    Connection[] childConnections = connection.GetChildrenSorted();
                    foreach (Connection child in childConnections)
                    {
                        // With HideDuplicates, a connection whose ID is already in the result is
                        // skipped. The check scans the whole result list each time.
                        if (!parameters.HideDuplicates || !result.Any(c => c.ID == child.ID))
                        {
                            if (IsConnectionIncluded(child, parameters))
                            {
                                result.Add(child);
                            }
                        }
                    }
                }

                if (!parameters.HideDuplicates || !result.Any(c => c.ID == connection.ID))
                {
                    if (parameters.OverrideLogicalOperator)
                    {
                        // The tokens are joined back into one string for Execute, and the list
                        // itself is passed too; Execute works on a copy, so the same list serves
                        // every connection.
                        var expression = string.Empty;

                        // In override mode, when there are no tokens, the connection is never
                        // added.
                        if (readableCondition != null)
                        {
                            foreach (var readableConditionPart in readableCondition)
                            {
                                expression += readableConditionPart;
                            }

                            if (Execute(expression, parameters, connection, readableCondition))
                            {
                                result.Add(connection);
                            }
                        }

                    }
                    else
                    {
                        // Uses the single logical operator across all SearchItemData entries.
                        if (IsConnectionIncluded(connection, parameters))
                        {
                            result.Add(connection);
                        }
                    }
                }


            }

            return result.ToArray();
        }

        public static Connection[] SearchOverride(SearchItemParameters parameters, string condition)
        {
            // Returns null both for an invalid condition and for one that yields no tokens.
            // Otherwise it always searches the current UI engine.
            var readableCondition = AdvancedSearchManager.MakeConditionReadable(condition);

            if (readableCondition.IsNullOrEmpty())
                return null;

            return Search(parameters, readableCondition);
        }

        /// <summary>
        /// Keeps only braces, parentheses, '|', '&amp;' and digits, in their order; "{1} &amp;&amp;
        /// {2}" becomes "{1}&amp;&amp;{2}". Null or empty input gives an empty string.
        /// </summary>
        public static string StripUnknownConditionCharacters(string userCondition)
        {
            if (userCondition.IsNullOrEmpty())
                return string.Empty;

            var result = string.Empty;

            foreach (char c in userCondition)
            {
                if (Regex.IsMatch(char.ToString(c), @"[{}()|&]|\d"))
                    result += char.ToString(c);
            }
            return result;
        }
        
        /// <summary>
        /// An empty Data array never matches, whichever operator is set. With And, every item must
        /// include the connection; any other operator value is treated as Or, where one item is
        /// enough. Both loops stop at the first item that decides the result.
        /// </summary>
        private static bool IsConnectionIncluded(Connection connection, SearchItemParameters parameters)
        {
            if (parameters.Data.Length == 0)
                return false;

            if (parameters.ExpressionLogicalOperator == SearchItemLogicalOperator.And)
            {
                foreach (SearchItemData searchItemData in parameters.Data)
                {
                    if (!searchItemData.IsIncluded(connection))
                    {
                        return false;
                    }
                }
                return true;
            }
            //or
            foreach (SearchItemData searchItemData in parameters.Data)
            {
                if (searchItemData.IsIncluded(connection))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Asks whether the named saved search should be replaced and maps the dialog result to an
        /// import action: Cancel gives Yes, No gives AlwaysOverride, and any other result gives No.
        /// </summary>
        private static OverrideMessageAction ShowImportOverrideConfirmationMessage(SearchItemParameters searchItemParameter)
        {
            string message = string.Format(MsgResources.TheNameXAlreadyExistsDoYouWantToOverrideIt, searchItemParameter.Name);

            switch (UIService.ShowYesNoCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.Warning, imagePaletteType: ImagePaletteType.Red), message, UIResources.lblNo,
                UIResources.butYesToAll, UIResources.lblYes))
            {
                case System.Windows.Forms.DialogResult.Cancel:
                    return OverrideMessageAction.Yes;
                case System.Windows.Forms.DialogResult.No:
                    return OverrideMessageAction.AlwaysOverride;
            }
            return OverrideMessageAction.No;
        }

    }


}
