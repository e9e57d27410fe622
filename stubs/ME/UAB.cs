// Stand-in for the ME plug-in's UAB module: the serializer types named by src/ME/UAB and the string zipper.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ME.UAB {

    public class UABField { }

    public class UABPacker { }

    public class UABUnpacker { }

    /// <summary>Text zipped (gzip of UTF-8) into base64 text, and back.</summary>
    public static class Zipper {

        public static string ZipToString(string text) {
            if (string.IsNullOrEmpty(text) == true) return string.Empty;
            using (var output = new MemoryStream()) {
                using (var zip = new GZipStream(output, CompressionLevel.Optimal, true)) {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>Empty for empty input.</summary>
        public static string UnzipToString(string zipped) {
            if (string.IsNullOrEmpty(zipped) == true) return string.Empty;
            using (var input = new MemoryStream(Convert.FromBase64String(zipped)))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8)) {
                return reader.ReadToEnd();
            }
        }

    }

}
