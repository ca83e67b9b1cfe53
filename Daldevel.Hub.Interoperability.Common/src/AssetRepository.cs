/*
 * Models a repository with its audit fields, owner, root folder and security right keys, plus a
 * lighter summary type for listings. AssetRepository.CloneForSerialization produces a copy that
 * carries only Name, Description and, unless immutable properties are ignored, ID. Every other
 * member returns to its constructor or type default. Both types leave SecurityRightKeys out of
 * serialized output when it is null or empty.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRepository : ICloneableForSerialization
    {
        public AssetRepository()
        {
            Description = String.Empty;
            Name = String.Empty;
            SecurityRightKeys = new string[0];
        }

        public AssetUserID BelongsTo { get; set; }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid ID { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue(null)]
        public AssetRepositoryType RepositoryTypeID { get; set; }

        public Guid RootFolderID { get; set; }

        public string[] SecurityRightKeys { get; set; }

        // Example: with ignoreImmutableProperties true, a repository named Docs clones to one
        // named Docs whose ID is Guid.Empty. Its SecurityRightKeys is the constructor's empty
        // array, so ShouldSerializeSecurityRightKeys returns false for it.
        public AssetRepository CloneForSerialization(bool ignoreImmutableProperties)
        {
            var repo = new AssetRepository
            {
                Description = this.Description,
                Name = this.Name,
            };
            if (!ignoreImmutableProperties)
            {
                repo.ID = this.ID;
            }
            return repo;
        }

        public bool ShouldSerializeSecurityRightKeys()
        {
            return ((SecurityRightKeys?.Length ?? 0) > 0);
        }

        object ICloneableForSerialization.CloneForSerialization(bool ignoreImmutableProperties)
        {
            return CloneForSerialization(ignoreImmutableProperties);
        }
    }

    /// <summary>
    /// Carries the same identity, audit and naming fields as AssetRepository, without RootFolderID
    /// and without a clone method.
    /// </summary>
    [Serializable]
    [AngularModelGenerator(Includes = new[] { AngularGenerationHelper.Client })]
    public class AssetRepositorySummary
    {
        public AssetRepositorySummary()
        {
            Name = String.Empty;
            Description = String.Empty;
            SecurityRightKeys = new string[0];
        }

        public AssetUserID BelongsTo { get; set; }

        public AssetUserID CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid ID { get; set; }

        public AssetUserID ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue(null)]
        public AssetRepositoryType RepositoryTypeID { get; set; }

        public string[] SecurityRightKeys { get; set; }

        public bool ShouldSerializeSecurityRightKeys()
        {
            return ((SecurityRightKeys?.Length ?? 0) > 0);
        }
    }
}
