using System.Collections.Generic;

namespace Daldevel.Protocols.Core.Fido2;

/// <summary>
/// Represents the COSE key public part that is used to compute a
/// mutually agreed upon symmetric AES encryption key.
/// </summary>
public record KeyAgreementResponse(Dictionary<int, object> KeyAgreement);
