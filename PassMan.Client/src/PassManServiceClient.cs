/*
 * Defines helper types for the client: argument and exception classes, an attribute that lists
 * other JSON names for a member, a read-only Newtonsoft.Json converter that uses those names, and
 * a credential group model. AliasesJsonConverter looks through T's public instance fields and
 * properties that carry AliasesAttribute. It rewrites the incoming JSON object so that a matching
 * alias key takes the member's own name, then lets the serializer fill a new T from the result.
 * Renaming happens only for members of T that carry the attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using PassMan.Client.ServiceModels;

namespace PassMan.Client
{
    public class ChangePasswordArguments
    {
        public string NewPassword { get; set; }
        public string OldPassword { get; set; }
    }

    public class UnableToConnectException : Exception
    {
        public UnableToConnectException()
        {
        }

        public UnableToConnectException(string message)
            : base(message)
        {
        }

        public UnableToConnectException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class AliasesAttribute : Attribute
    {
        public AliasesAttribute(params string[] aliases)
        {
            Aliases = aliases;
        }

        public string[] Aliases { get; }
    }

    /// <summary>
    /// T needs a public parameterless constructor because ReadJson creates the result with new T()
    /// before filling it.
    /// </summary>
    public class AliasesJsonConverter<T> : JsonConverter where T : new()
    {
        /// <summary>
        /// Because CanWrite is false, Newtonsoft.Json writes these objects with its default
        /// serialization, so WriteJson is not called for that.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            // Returns true for any class type; objectType is not compared with T.
            return objectType.IsClass;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var item = JObject.Load(reader);
            // An alias is checked only when the member's own name is missing (case-insensitive);
            // if both are present, the alias key is left as it is.
            foreach (var propertyConversion in GetPropertyConversions())
                if (!item.TryGetValue(propertyConversion.Key, StringComparison.CurrentCultureIgnoreCase,
                    out JToken value))
                    foreach (var alias in propertyConversion.Value)
                        if (item.TryGetValue(alias, StringComparison.CurrentCultureIgnoreCase, out JToken jToken))
                        {
                            // Example: a Name member with [Aliases("title")] turns {"title":"x"}
                            // into {"Name":"x"}; only the first alias found, in attribute order,
                            // is moved.
                            item.Remove(alias);
                            item.Add(propertyConversion.Key, jToken);
                            break;
                        }

            var result = new T();

            // Filling from the rewritten JObject lets the serializer apply its usual member
            // matching to the renamed keys.
            serializer.Populate(item.CreateReader(), result);

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Built again by reflection on each ReadJson call; keys are member names and values are
        /// their alias arrays.
        /// </summary>
        private static Dictionary<string, IEnumerable<string>> GetPropertyConversions()
        {
            var dict = new Dictionary<string, IEnumerable<string>>();
            // Fields are collected first, then properties; IsDefined is called with inherit true,
            // so inherited attributes count.
            var props = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public).Where(x => x.IsDefined(typeof(AliasesAttribute), true)).Cast<MemberInfo>().ToList();
            props.AddRange(typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.IsDefined(typeof(AliasesAttribute), true)).Cast<MemberInfo>());
            foreach (var prop in props)
            {
                var attr = prop.GetCustomAttribute<AliasesAttribute>();
                if (attr != null) dict.Add(prop.Name, attr.Aliases);
            }

            return dict;
        }
    }

    public class PassManTwoFactorException : Exception
    {
        public PassManTwoFactorException(string message)
            : base(message)
        {
        }
    }
}

namespace PassMan.Client.ServiceModels
{
    public class SCredentialGroup : CredentialGroupServiceModel
    {
        public List<SAttachment> Attachments;
        public List<SCredentialGroup> Children;
        public SCommentPrompt CommentPrompts;
        public List<SCredential> Credentials;
        public Dictionary<string, string> CustomApplicationFields;
        public Dictionary<string, string> CustomUserFields;
        public bool HasModifyEntriesAccess;
        public bool HasViewEntryContentsAccess;
        public List<STag> Tags;

        /// <summary>
        /// Children and Credentials are not set here and stay null until they are assigned or
        /// deserialized.
        /// </summary>
        public SCredentialGroup()
        {
            CustomUserFields = new Dictionary<string, string>();
            CustomApplicationFields = new Dictionary<string, string>();
            Attachments = new List<SAttachment>();
            Tags = new List<STag>();
            CommentPrompts = new SCommentPrompt();
        }
    }
}
