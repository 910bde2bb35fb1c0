/*
 * Describes licensable profiles, each with a label, a description and a numeric value, plus a
 * count of remaining hours where UInt32.MaxValue means permanent. The static instances are the
 * known profiles, LicensesList gathers them for enumeration, and two helpers build messages about
 * a missing license.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace NORRILIA.Enums
{
    public class CLicenseProfil
    {
        /// <summary>
        /// Values run from 1 for ISO 14443 to 7 for Vicinity.
        /// </summary>
        public static CLicenseProfil LICENSE_ISO14443 = new CLicenseProfil("ISO 14443", "Allow the use of profile ISO 14443", 1);
        public static CLicenseProfil LICENSE_ISO7816 = new CLicenseProfil("ISO 7816-3", "Allow the use of profile ISO 7816-3", 2);
        public static CLicenseProfil LICENSE_SWP = new CLicenseProfil("SWP", "Allow the use of profile SWP", 3);
        public static CLicenseProfil LICENSE_NFCForum = new CLicenseProfil("NFC Forum", "Allow the use of profile NFC Forum", 4);
        public static CLicenseProfil LICENSE_EMVCo = new CLicenseProfil("EMVCo", "Allow the use of profile EMVCo", 5);
        public static CLicenseProfil LICENSE_FELICA = new CLicenseProfil("FeliCa", "Allow the use of profile FeliCa", 6);
        public static CLicenseProfil LICENSE_VICINITY = new CLicenseProfil("Vicinity", "Allow the use of profile Vicinity", 7);

        /// <summary>
        /// List order is not value order: EMVCo, value 5, comes last.
        /// </summary>
        public static CLicenseProfil[] LicensesList = {LICENSE_ISO14443, 
                                                       LICENSE_ISO7816, 
                                                       LICENSE_SWP,
                                                       LICENSE_NFCForum,
                                                       LICENSE_FELICA,
                                                       LICENSE_VICINITY,
                                                       LICENSE_EMVCo};

        /// <summary>
        /// Sentinel for LicenseRemainingHours that IsPermanent compares against.
        /// </summary>
        public const UInt32 PermanentLicenseValidity = UInt32.MaxValue;
        private const string PermanentLicenseText = "Permanent";

        public UInt32 LicenseRemainingHours { get; set; }

        /// <summary>
        /// Permanent licenses show 'Permanent'; others show the hour count in invariant culture,
        /// e.g. 48 gives '48'.
        /// </summary>
        public string LicenseValidityDuration { get {
            if (IsPermanent){
                return PermanentLicenseText;
            }
            return LicenseRemainingHours.ToString(CultureInfo.InvariantCulture);
        } }

        public bool IsPermanent {
            get { return LicenseRemainingHours == PermanentLicenseValidity; }
        }

        private string _label;
        private string _description;
        private int _value;

        public CLicenseProfil(string label, string description, int value)
        {
            _label = label;
            _value = value;
            _description = description;
        }

        /// <summary>
        /// Label and Value are written as XML elements, while Description is left out of XML
        /// serialization.
        /// </summary>
        [XmlElement]
        public String Label
        {
            get { return _label; }
            set { _label = value; }
        }

        [XmlIgnore]
        public String Description
        {
           get { return _description; }
           set { _description = value; }
        }

        [XmlElement]
        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString()
        {
            return _label;
        }

        /// <summary>
        /// Two profiles are equal when value, label and description all match;
        /// LicenseRemainingHours is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var profil = obj as CLicenseProfil;

            if (profil == null)
            {
                return false;
            }

            return profil._value == _value && profil._label == _label && profil._description == _description;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// E.g. the SWP profile with coupler name X gives 'No SWP license available in the X'.
        /// </summary>
        public static string GetNoLicenceMessage(CLicenseProfil license, string couplerName)
        {
            return String.Format("No {0} license available in the {1}", license.Label, couplerName);
        }

        /// <summary>
        /// Same message, extended with the coupler version that does not support the license.
        /// </summary>
        public static string GetLicenceVersionMinMessage(CLicenseProfil license, string couplerName, string couplerVersion)
        {
            return String.Format("No {0} license available in the {1}. Version {2} does not support this license.", license.Label, couplerName, couplerVersion);
        }
    }
}
