/*
 * Carries one fingerprint result: the primary raw text and its hash, plus every raw layout and its
 * hash at matching list positions. FingerPrint.CollectFingerprintData fills the raw side and
 * ComputeFingerprint fills the hashed side.
 */
using System.Collections.Generic;

namespace Fingerprinting
{
    internal sealed class FingerprintData
    {
        private string fingerprintHash;
        private string fingerprintRaw;
        private List<string> allFingerprintVersionsHashed;
        private List<string> allFingerprintVersionsRaw;

        public string FingerprintHash
        {
            get
            {
                return fingerprintHash;
            }
            set
            {
                fingerprintHash = value;
            }
        }

        internal string FingerprintRaw
        {
            get
            {
                return fingerprintRaw;
            }
            set
            {
                fingerprintRaw = value;
            }
        }

        public List<string> AllFingerprintVersionsHashed
        {
            get
            {
                return allFingerprintVersionsHashed;
            }
            set
            {
                allFingerprintVersionsHashed = value;
            }
        }

        internal List<string> AllFingerprintVersionsRaw
        {
            get
            {
                return allFingerprintVersionsRaw;
            }
            set
            {
                allFingerprintVersionsRaw = value;
            }
        }

        /// <summary>
        /// Both lists start empty so producers can call Add directly; the setters still allow
        /// replacing them, including with null.
        /// </summary>
        public FingerprintData()
        {
            AllFingerprintVersionsHashed = new List<string>();
            AllFingerprintVersionsRaw = new List<string>();
        }
    }
}
