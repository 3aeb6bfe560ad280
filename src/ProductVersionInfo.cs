/*
 * Holds one product version: four numbers, product and release names, and a release type with its
 * sort number. Revision and build may hold the wildcard XVersionNumber, which displays as
 * XVersionString. Display strings (Name, VersionNameString, ReleaseTypeString) are built from the
 * fields on demand. CompareTo and Equals both use the zero-padded VersionNameSortString, so
 * versions compare by their numbers alone. Instances can be loaded from XML through Deserialize,
 * which relies on the parameterless constructor and the public read/write properties.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// Maintains Product Version information which is used to identify which
    /// version of a product is being used.
    /// </summary>
    public class ProductVersionInfo : IComparable<ProductVersionInfo>
    {
        /// <summary>
        /// -1 marks a wildcard revision or build number; the text form is "x".
        /// </summary>
        public static int XVersionNumber = -1;
        public static String XVersionString = "x";

        private int _majorNumber;
        public int MajorNumber
        {
            get { return _majorNumber; }
            set { _majorNumber = value; }
        }
        private String MajorNumberString
        {
            // The zero padding keeps ordinal string order the same as numeric order: major and
            // minor are padded to 2 digits, revision to 3 and build to 4.
            get { return _majorNumber.ToString("00"); }
        }

        private int _minorNumber;
        public int MinorNumber
        {
            get { return _minorNumber; }
            set { _minorNumber = value; }
        }
        private String MinorNumberString
        {
            get { return _minorNumber.ToString("00"); }
        }

        private int _revisionNumber;
        public int RevisionNumber
        {
            get { return _revisionNumber; }
            set { _revisionNumber = value; }
        }
        /// <summary>
        /// Returns "x" for the wildcard, otherwise the number padded to three digits; for example,
        /// 1 becomes "001".
        /// </summary>
        private String RevisionNumberString
        {
            get 
            {
                if (_revisionNumber == XVersionNumber)
                {
                    return XVersionString;
                }
                else
                {
                    return _revisionNumber.ToString("000");
                }
            }
            // Parses "x" back to the wildcard; any other text must be an integer.
            set { _revisionNumber = NumberStringToInt(value); }
        }

        private int _buildNumber;
        public int BuildNumber
        {
            get { return _buildNumber; }
            set { _buildNumber = value; }
        }
        private String BuildNumberString
        {
            get 
            {
                if (_buildNumber == XVersionNumber)
                {
                    return XVersionString;
                }
                else 
                {
                    return _buildNumber.ToString("0000");
                }
            }
            set { _buildNumber = NumberStringToInt(value); }
        }

        private string _productName;
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        private string _releaseName;
        public String ReleaseName
        {
            get { return _releaseName; }
            set { _releaseName = value; }
        }

        private ReleaseType _releaseType;
        public ReleaseType ReleaseType
        {
            get { return _releaseType; }
            set { _releaseType = value; }
        }

        private int _releaseTypeSortNumber;
        public int ReleaseTypeSortNumber
        {
            get { return _releaseTypeSortNumber; }
            set { _releaseTypeSortNumber = value; }
        }

        /// <summary>
        /// Only the exact lower-case "x" maps to -1. Anything else goes to Int32.Parse, which
        /// throws FormatException for text such as "X" or "".
        /// </summary>
        private int NumberStringToInt(String numberString)
        {
            int number;
            if (numberString == XVersionString)
            {
                number = XVersionNumber;
            }
            else
            {
                number = Int32.Parse(numberString);
            }
            return number;
        }


        /// <summary>
        /// For example, ServicePack with sort number 2 gives "Service Pack 2", and HotFix with 1
        /// gives "Hot Fix 1". A value with no name, such as 4 with sort number 2, falls to the
        /// default case and gives "42".
        /// </summary>
        public String ReleaseTypeString
        {
            get
            {
                String releaseTypeName;

                switch (ReleaseType)
                {
                    case ReleaseType.MajorRelease:
                        releaseTypeName = "RTM";
                        break;
                    case ReleaseType.ServicePack:
                        releaseTypeName = String.Format("Service Pack {0}", ReleaseTypeSortNumber);
                        break;
                    case ReleaseType.HotFix:
                        releaseTypeName = String.Format("Hot Fix {0}", ReleaseTypeSortNumber);
                        break;
                    default:
                        releaseTypeName = String.Format("{0}{1}", ReleaseType.ToString(), ReleaseTypeSortNumber);
                        break;
                }
                
                return releaseTypeName;
            }
        }

        /// <summary>
        /// Name.
        /// The representation of a version for a user to read.  It includes product
        /// name, version number, release type, and the version identifier.
        /// E.g. TrackIt 9.0 RTM (9.0.1.101)
        /// E.g. TrackIt 8.5 Service Pack 1 (8.5.1.202)
        /// </summary>
        public String Name
        {
            get
            {
                return String.Format("{0} {1} {2} ({3})",
                    ProductName,
                    MajorMinorNumber,
                    ReleaseTypeString,
                    VersionNameString);
            }
        }


        public string VersionNameSortString
        {
            get
            {
                String versionNameSortString;

                if (MajorNumber == 0 && MinorNumber == 0 && RevisionNumber == 0 && BuildNumber == 0)
                {
                    versionNameSortString = "Current";
                }
                else 
                {
                    versionNameSortString = String.Format("{0}.{1}.{2}.{3}",
                        MajorNumberString,
                        MinorNumberString,
                        RevisionNumberString,
                        BuildNumberString);
                }
                
                return versionNameSortString;
            }
        }


        public string VersionNameString
        {
            get
            {
                String buildString;
                String revisionString;
                if (BuildNumber == XVersionNumber)
                {
                    buildString = XVersionString;
                }
                else
                {
                    buildString = String.Format("{0}", BuildNumber);
                }

                if (RevisionNumber == XVersionNumber)
                {
                    revisionString = XVersionString;
                }
                else
                {
                    revisionString = String.Format("{0}", RevisionNumber);
                }

                return String.Format("{0}.{1}.{2}.{3}",
                    MajorNumber,
                    MinorNumber,
                    revisionString,
                    buildString);
            }
            // The input must have at least four dot-separated parts, or indexing throws; any parts
            // after the fourth are ignored. "x" is accepted only in the revision and build
            // positions.
            set
            {
                String[] values = value.Split(new String[] { "." }, StringSplitOptions.None);

                MajorNumber = Int32.Parse(values[0]);
                MinorNumber = Int32.Parse(values[1]);
                RevisionNumberString = values[2];
                BuildNumberString = values[3];
            }
        }

        public string MajorMinorNumber
        {
            get
            {
                return String.Format("{0}.{1}",
                    MajorNumber,
                    MinorNumber);
            }
        }

        [XmlIgnore]
        public bool IsCurrentVersion
        {
            get
            {
                // Because the display form is compared, this is true only when all four numbers
                // are zero. A wildcard shows as "x", so it never matches.
                return (VersionNameString == "0.0.0.0");
            }
        }

        public ProductVersionInfo()
        { 
        }

        /// <summary>
        /// Parts are assigned directly, skipping the property setters.
        /// </summary>
        public ProductVersionInfo(int majorNumber, int minorNumber, int revisionNumber, int buildNumber, string productName, string releaseName, ReleaseType releaseType, int releaseTypeSortNumber)
        {
            this._majorNumber = majorNumber;
            this._minorNumber = minorNumber;
            this._revisionNumber = revisionNumber;
            this._buildNumber = buildNumber;
            this._productName = productName;
            this._releaseName = releaseName;
            this._releaseType = releaseType;
            this._releaseTypeSortNumber = releaseTypeSortNumber;

            // A wildcard revision forces a wildcard build. For example, (8, 5, -1, 202) is stored
            // as 8.5.x.x.
            if (_revisionNumber == ProductVersionInfo.XVersionNumber && _buildNumber != ProductVersionInfo.XVersionNumber)
            {
                _buildNumber = ProductVersionInfo.XVersionNumber;
            }
        }

        #region IComparable<ProductVersionInfo> Members

        /// <summary>
        /// A null other counts as smaller, so this instance compares greater.
        /// </summary>
        public int CompareTo(ProductVersionInfo other)
        {		 
            if (other == null)
                return 1;
            // The comparison is on the padded sort string, so it follows numeric order.
            return (this.VersionNameSortString.CompareTo(other.VersionNameSortString));
        }

        #endregion

        #region override methods

        /// <summary>
        /// Product name, release name and release type are ignored. Two objects with the same four
        /// numbers are equal, and so are any two all-zero versions.
        /// </summary>
        public override bool Equals(object obj)
        {
            ProductVersionInfo other = obj as ProductVersionInfo;
            if (other == null)
                return false;
            return (this.VersionNameSortString.Equals(other.VersionNameSortString));
        }

        /// <summary>
        /// The hash comes from VersionNameString, which is built from the same four numbers Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.VersionNameString != null)
                return this.VersionNameString.GetHashCode();
            else
                return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// The file is opened read-only and the stream is disposed once deserialization finishes. A
        /// missing file makes the FileStream constructor throw.
        /// </summary>
        public static ProductVersionInfo Deserialize(FileInfo file)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProductVersionInfo));
            ProductVersionInfo productVersionInfo;

            using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                productVersionInfo = (ProductVersionInfo)serializer.Deserialize(stream);
            }

            return productVersionInfo;
        }
    }
}
