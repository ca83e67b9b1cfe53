/*
 * Reports the versions of bundled third-party libraries. Each method takes one public type from a
 * library as an anchor, reads the AssemblyName of the assembly that defines it, and formats its
 * Version. The methods share no state and can be called in any order. If an anchor type moved to a
 * different assembly, that assembly's version would be reported instead.
 */
using System;
using System.Reflection;
using Google.Protobuf;
using KeeperSecurity.Vault;
using Newtonsoft.Json;
using OpenMcdf;
using QRCoder;
using RestSharp;
using Daldevel.RemoteDesktopManager.Managers;
using DiffPlex;
using Org.BouncyCastle.Crypto;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class OpenSourceHelper
    {
        public static string BouncyCastleVersion()
        {
            return typeof(AsymmetricCipherKeyPair).Assembly.GetName().Version.ToString();
        }

        public static string DiffPlexVersion()
        {
            return typeof(Differ).Assembly.GetName().Version.ToString();
        }

        public static string GoogleProtobuffVersion()
        {
            return typeof(ByteString).Assembly.GetName().Version.ToString();
        }

        public static string KeeperSdkVersion()
        {
            return typeof(AttachmentFile).Assembly.GetName().Version.ToString();
        }

        public static string OpenMCDFVersion()
        {
            // RootStorage stands for the OpenMcdf assembly here (the served 3.x has no CFItem).
            return typeof(RootStorage).Assembly.GetName().Version.ToString();
        }

        public static string QRCoderVersion()
        {
            return typeof(AbstractQRCode).Assembly.GetName().Version.ToString();
        }


        public static string RestSharpVersion()
        {
            return typeof(RestSharp.Method).Assembly.GetName().Version.ToString();
        }

        public static string ZxcvbnVersion()
        {
            return typeof(Daldevel.Zxcvbn.Zxcvbn).Assembly.GetName().Version.ToString();
        }
    }
}
