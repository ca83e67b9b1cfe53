namespace Daldevel.RemoteDesktopManager
{
    public enum CreditCardType
    {
        Undefined,
        AmericanExpress,
        DinersClub,
        Discover,
        Elo,
        Hiper,
        HiperCard,
        JCB,
        Maestro,
        MasterCard,
        Mir,
        Unionpay,
        Unspecified,
        Visa,
        VisaCard,
        VisaElectron,
        ELO = Elo,
        MIR = Mir,
        UnionPay = Unionpay,
    }
}
