using System;
using System.Numerics;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.CustomComponents;

public interface IOnTimeChangedListener
{
    void OnTimeChanged(TimeChangedModel timeChangedModel);
}

/// <summary>
/// int.MinValue marks a bound or value that has not been set.
/// </summary>
public class TimeChangedModel
{
    public ControlType ControlType { get; set; }
    public int Max { get; set; } = int.MinValue;
    public int Min { get; set; } = int.MinValue;
    public int Value { get; set; } = int.MinValue;
}

/// <summary>
/// Hours, minutes and seconds that can be saved into a Parcel; -1 means the part is unset.
/// </summary>
public class TimeModel : Java.Lang.Object, IParcelable
{
    public const int DEFAULT_HOURS = -1;
    public const int DEFAULT_MINUTES = -1;
    public const int DEFAULT_SECONDS = -1;

    public int Hours { get; set; } = DEFAULT_HOURS;
    public int Minutes { get; set; } = DEFAULT_MINUTES;
    public int Seconds { get; set; } = DEFAULT_SECONDS;

    public TimeModel()
    {
    }

    /// <summary>
    /// Fields are read in the same order WriteToParcel writes them: hours, minutes, then seconds.
    /// </summary>
    TimeModel(Parcel source)
    {
        Hours = source.ReadInt();
        Minutes = source.ReadInt();
        Seconds = source.ReadInt();
    }

    /// <summary>
    /// Exposed to Java as the static CREATOR field that the Parcelable mechanism looks up.
    /// </summary>
    [Java.Interop.ExportField("CREATOR")]
    public static SavedStateCreator InitializeCreator()
    {
        return new SavedStateCreator();
    }

    public int DescribeContents()
    {
        return 0;
    }

    /// <summary>
    /// The order of these writes must match the constructor that reads the Parcel.
    /// </summary>
    public void WriteToParcel(Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
    {
        dest.WriteInt(Hours);
        dest.WriteInt(Minutes);
        dest.WriteInt(Seconds);
    }

    public class SavedStateCreator : Java.Lang.Object, IParcelableCreator
    {
        public Java.Lang.Object CreateFromParcel(Parcel source)
        {
            return new TimeModel(source);
        }

        public Java.Lang.Object[] NewArray(int size)
        {
            var output = new TimeModel[size];
            return output;
        }
    }
}

/// <summary>
/// Identifies which time part a TimeChangedModel refers to.
/// </summary>
public enum ControlType
{
    Hour = 0,
    Minute = 1,
    Second = 2
}
