namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the tunnel and player engines read; the numbers are those of StringId and ValueId.
    /// </summary>
    internal enum UpperData
    {
        HOST = StringId.HOST,
        LOCAL_HOST = StringId.LOCAL_HOST,
        LOCAL_PORT = ValueId.LOCAL_PORT,
        PLAY_MAX_IDLE = ValueId.PLAYER_MAX_IDLE,
        PLAY_PATH = StringId.PLAYBACK_PATH,
        PORT = ValueId.PORT,
        PROXY_TYPE = ValueId.PROXY_TYPE,
    }
}
