namespace Daldevel.RemoteDesktopManager
{
    public enum CreditCardType
    {
        Undefined,
        AmericanExpress,
        DinersClub,
        Discover,
        ELO,
        Elo,
        Hiper,
        HiperCard,
        JCB,
        Maestro,
        MasterCard,
        MIR,
        Mir,
        UnionPay,
        Unionpay,
        Unspecified,
        Visa,
        VisaCard,
        VisaElectron,
    }
}
