/*
 * Declares the asynchronous callback shape that takes a stream, target host and certificate
 * validation callback and returns a replacement stream.
 */
using System.IO;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;

namespace PririLix.IronVnc.Core;

internal delegate Task<Stream> IntelAmtTlsUpgrade(Stream stream, string targetHost, RemoteCertificateValidationCallback certificateValidationCallback, CancellationToken cancellationToken);
