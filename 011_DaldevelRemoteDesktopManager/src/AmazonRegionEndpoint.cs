namespace Daldevel.RemoteDesktopManager
{
    public enum AmazonRegionEndpoint
    {
        Default,
        AsiaPacificTokyo,
        AsiaPacificSeoul,
        AsiaPacificMumbai,
        AsiaPacificSingapore,
        AsiaPacificSydney,
        CanadaCentral,
        EUCentralFrankfurt,
        EUWestIreland,
        EUWestLondon,
        SouthAmericaSaoPaulo,
        USEastVirginia,
        USEastOhio,
        USWestNCalifornia,
        USWestOregon,
        ChinaBeijing,
        USGovCloudWestOregon
    }
}
