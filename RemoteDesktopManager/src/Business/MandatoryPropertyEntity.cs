using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One mandatory field of a template, with optional length bounds; 0 leaves a bound unset.
    /// </summary>
    [Serializable]
    public class MandatoryPropertyEntity
    {
        public MandatoryPropertyEntity()
        {
        }

        public MandatoryPropertyEntity(MandatoryProperty property) : this(property, 0, 0)
        {
        }

        public MandatoryPropertyEntity(MandatoryProperty property, int minimumLength, int maximumLength)
        {
            Property = property;
            MinimumLength = minimumLength;
            MaximumLength = maximumLength;
        }

        public MandatoryProperty Property { get; set; }

        public int MinimumLength { get; set; }

        public int MaximumLength { get; set; }

        public string PropertyName => LocalizationManager.GetEnumText(Property);

        public string MinimumLengthDisplayText => MinimumLength > 0 ? MinimumLength.ToString() : string.Empty;

        public string MaximumLengthDisplayText => MaximumLength > 0 ? MaximumLength.ToString() : string.Empty;
    }
}
