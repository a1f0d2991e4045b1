/*
 * Static connection settings for the service. They hold protocol and client SDK version constants,
 * edge server addresses for four environments, distributor addresses for all eleven Endpoint
 * values, and two mutable statics for the addresses in use. The const members are compiled into
 * every caller, so changing one requires rebuilding the code that references it.
 */
using System;
using UnityEngine;

namespace zenmetor.Telbeto
{
    public static class Config
    {
        public const int    protocolVersion = 1;
        public const string clientSdkVersion = "1.03.3";

        /// <summary>
        /// Edge addresses exist only for Stage1, Stage2, PreProd and Prod. Each address, like the
        /// distributor ones below, is written without a scheme prefix.
        /// </summary>
        public const string edgeUriStage1 = "edge-stage1.example:4024";
        public const string edgeUriStage2 = "edge-stage2.example:4024";
        public const string edgeUriPreProd = "203.0.113.76:4024";
        public const string edgeUriProd   = "edge-prod.example:4024";

		public const string edgeDistribtorUriLocal   = "localhost:8015/edgeServer";
        public const string edgeDistribtorUriStage1  = "lb-stage1.example:8015/edgeServer";
        public const string edgeDistribtorUriStage2  = "lb-stage2.example:8015/edgeServer";
        public const string edgeDistribtorUriPreProd = "lb-preprod.example:8015/edgeServer";
        public const string edgeDistribtorUriDev  = "lb-dev.example:8015/edgeServer";
        public const string edgeDistribtorUriTest = "lb-test.example:8015/edgeServer";
        public const string edgeDistribtorUriTest2 = "lb-test2.example:8015/edgeServer";
        public const string edgeDistribtorUriLoad = "lb-load.example:8015/edgeServer";
        public const string edgeDistribtorUriCert = "lb-cert.example:8015/edgeServer";
        public const string edgeDistribtorUriSub = "lb-sub.example:8015/edgeServer";
        public const string edgeDistribtorUriProd = "lb-prod.example:8015/edgeServer";

        /// <summary>
        /// Static string fields default to null, so both stay null until some code assigns them.
        /// </summary>
        public static string edgeUri;				// non-virtual primary core edge server used for connection redirections
        public static string edgeDistribtorUri;		// Uri used for the initial request for the Edge - the NLB/Edge Distribution Server
    }
}
