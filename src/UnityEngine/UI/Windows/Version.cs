namespace UnityEngine.UI.Windows {

    /// <summary>
    /// A product version: major.minor.release and a type suffix, e.g. 2.4.0b. Versions compare
    /// number by number, then by type (ordinal, so "a" &lt; "b"). The game sets its version on
    /// the game data through GameDataSystem.SetVersion.
    /// </summary>
    [System.Serializable]
    public class Version {

        public int major;
        public int minor;
        public int release;
        public string type;

        public Version(int major, int minor, int release, string type) {

            this.major = major;
            this.minor = minor;
            this.release = release;
            this.type = type;

        }

        /// <summary>
        /// Any version is greater than null.
        /// </summary>
        private int CompareTo(Version other) {

            if (ReferenceEquals(other, null) == true) return 1;
            if (this.major != other.major) return this.major.CompareTo(other.major);
            if (this.minor != other.minor) return this.minor.CompareTo(other.minor);
            if (this.release != other.release) return this.release.CompareTo(other.release);
            return string.CompareOrdinal(this.type ?? string.Empty, other.type ?? string.Empty);

        }

        public static bool operator >=(Version a, Version b) {

            return ReferenceEquals(a, null) == false && a.CompareTo(b) >= 0;

        }

        public static bool operator <=(Version a, Version b) {

            return ReferenceEquals(a, null) == false && a.CompareTo(b) <= 0;

        }

        public override string ToString() {

            return string.Format("{0}.{1}.{2}{3}", this.major, this.minor, this.release, this.type);

        }

    }

}
