namespace PririLix.ILo;

/// <summary>Host power actions, sent as their value on the console channel.</summary>
public enum ILoPowerCommand : ushort
{
    MomentaryPress = 0,
    PressAndHold = 1,
    ColdBoot = 2,
    WarmBoot = 3,
}
