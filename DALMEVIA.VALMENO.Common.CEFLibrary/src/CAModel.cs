/*
 * Serializable carrier of three public string properties, with no logic of its own.
 */
using System;

namespace DALMEVIA.VALMENO.Common.CEFLibrary
{
    [Serializable]
    public class CAModel
    {
        public string certid { get; set; }
        public string clientsigneddata { get; set; }
        public string usercert { get; set; }
    }
}
