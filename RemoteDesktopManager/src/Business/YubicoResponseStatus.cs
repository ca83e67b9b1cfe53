namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The status of a YubiCloud OTP validation: the server's own ones (validation protocol 2.0), then the checks this
    /// client makes on the answer.
    /// </summary>
    public enum YubicoResponseStatus
    {
        Ok,
        BadOtp,
        ReplayedOtp,
        BadSignature,
        MissingParameter,
        NoSuchClient,
        OperationNotAllowed,
        BackendError,
        NotEnoughAnswers,
        ReplayedRequest,
        YubikeyServerSignatureDidNotMatchOurKey,
        YubikeyNonceInREquestAndResponseDoesNotMatchManInTheMiddle,
        YubikeyOtpInRequestAndResponseDoesNotMatchManInTheMiddle,
    }
}
