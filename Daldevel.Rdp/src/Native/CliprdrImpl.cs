/*
 * Connects the base channel to a local Clipboard object. It advertises local formats when the
 * monitor is ready and serves server data requests from the clipboard. When a server format list
 * offers Unicode text, it requests that format, stores the reply in the clipboard and raises
 * OnServerClipboardData.
 */
using System;
using System.Linq;

namespace Daldevel.Rdp.Native
{
    using static NativeRdp.Ffi;

    internal class CliprdrImpl : Cliprdr
    {
        private CliprdrFormat[] serverFormats = Array.Empty<CliprdrFormat>();

        internal delegate void ServerClipboardDataEventHandler();

        internal event ServerClipboardDataEventHandler OnServerClipboardData;

        internal Clipboard Clipboard { get; private set; }

        /// <summary>
        /// Holds the format id of the last data request; the response handler uses it to find which
        /// server format the returned data belongs to.
        /// </summary>
        private uint RequestedFormatId { get; set; }

        private CliprdrFormat[] ServerFormats
        {
            get => serverFormats;

            // Each assignment disposes the entries of the previous array before replacing it,
            // which is why Dispose assigns an empty array.
            set
            {
                for (var i = 0; i < serverFormats.Length; i++)
                {
                    serverFormats[i]?.Dispose();
                    serverFormats[i] = null;
                }

                serverFormats = value;
            }
        }

        internal CliprdrImpl(nint cliprdr, CliprdrSettings settings)
        : base(cliprdr, settings)
        {
            Clipboard = new Clipboard();
        }

        public void SendFormatList()
        {
            var formats = Clipboard.GetFormatIds();
            SendFormatList(formats, Clipboard.GetFormatNamePtr);
        }

        protected override void Dispose(bool disposing)
        {
            Clipboard?.Dispose();
            ServerFormats = Array.Empty<CliprdrFormat>();
            base.Dispose(disposing);
        }

        protected override ChannelError OnMonitorReady()
        {
            var rc = ChannelError.Ok;
            try
            {
                SendFormatList();
            }
            catch (ChannelException e)
            {
                rc = e.Error;
            }

            return rc;
        }

        protected override ChannelError OnServerFormatDataRequest(CLIPRDR_FORMAT_DATA_REQUEST formatDataRequest)
        {
            uint size = 0;
            var pData = Clipboard.GetDataPtr(formatDataRequest.requestedFormatId, ref size);
            // A zero pointer or a zero size from the clipboard makes the base class mark the reply
            // as failed; the native code is passed back as a ChannelError.
            return (ChannelError)SendFormatDataResponse(pData, size);
        }

        protected override ChannelError OnServerFormatDataResponse(CLIPRDR_FORMAT_DATA_RESPONSE formatDataResponse)
        {
            // Replies for a format no longer in the server list, or without exactly ResponseOk,
            // are dropped and reported as Ok.
            var desc = ServerFormats.FirstOrDefault(x => x.FormatId == RequestedFormatId);

            if (desc == null)
            {
                return ChannelError.Ok;
            }

            if (formatDataResponse.common.msgFlags != (short)MessageFlags.ResponseOk)
            {
                return ChannelError.Ok;
            }

            var formatId = desc.FormatId;

            // Named formats are registered locally, so the server's id is replaced by the local id
            // for that name before the data is stored.
            if (desc.FormatName != IntPtr.Zero)
            {
                formatId = Clipboard.RegisterFormat(desc.FormatName);
            }

            Clipboard.SetData(formatId, formatDataResponse.requestedFormatData, formatDataResponse.common.dataLen);

            OnServerClipboardData?.Invoke();

            return ChannelError.Ok;
        }

        protected override void OnServerFormatList(CLIPRDR_FORMAT_LIST formatList)
        {
            ServerFormats = formatList.ToArray();

            // Other formats are only recorded; if Unicode text is missing, no request is sent and
            // RequestedFormatId keeps its previous value.
            if (ServerFormats.Any(x => x.FormatId == (uint)CliprdrFormatID.CF_UNICODETEXT))
            {
                SendFormatDataRequest((uint)CliprdrFormatID.CF_UNICODETEXT);
                RequestedFormatId = (uint)CliprdrFormatID.CF_UNICODETEXT;
            }
        }
    }
}
