/*
 * A static toolbox of unrelated helpers. It covers images (GIF frames, JPEG quality, resizing,
 * rotation, byte, Base64 and icon conversion), XML serialization round trips, enum and description
 * lookups, dotted version comparison, name-value list lookup, update and merge, host name and
 * address discovery, and directory creation with an access rule. Few methods depend on each other:
 * Rotate's short overload delegates to the long one, GetBase64StringFromImage goes through
 * GetByteArrayFromImage, JPEG compression finds its codec with GetEncoderInfo, and directory
 * creation calls GrantAccess. Many methods lock a private object of their own, so concurrent calls
 * to the same method wait on each other while different methods do not. Several catch every
 * exception and return null, an empty string, zero or false instead of throwing.
 */
using SolvaVex.Core.Constructs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Data.SqlClient;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Being static, the class can hold the extension methods on Image, arrays, IEnumerable and
    /// string below.
    /// </summary>
    public static class Utils
    {       
        /// <summary>
        /// Each image becomes one frame drawn at offset 0,0, and all frames share one delay; with
        /// the default 600 the TimeSpan is 0.6 seconds per frame.
        /// </summary>
        public static byte[] GetGifFromImages(List<Image> _images, int _frameDelayMiliSecond=600)
        {
            try
            {
                using (var _memoryStream = new MemoryStream())
                {
                    using (var _gifTeller = new GifEncoder(_memoryStream))
                    {
                        foreach (var img in _images) 
                        {
                            _gifTeller.AddFrame(img, 0, 0, new TimeSpan(0, 0, 0, 0, _frameDelayMiliSecond));
                        }
                    }

                    // The encoder's using block has already closed here, so whatever it writes on
                    // disposal is in the stream before the bytes are copied out.
                    return _memoryStream.ToArray();
                }

            }
            catch (Exception) { }            
            // Reached only when something threw, including a null image list, so callers must
            // treat null as failure.
            return null;
        }

        /// <summary>
        /// The string is parsed and then rebuilt by SqlConnectionStringBuilder, so the result is
        /// the builder's regenerated form rather than the input text, with only the password value
        /// replaced by four asterisks.
        /// </summary>
        public static string GetPasswordLessConstring(string fullconstring)
        {
            try
            {
                var builder = new SqlConnectionStringBuilder();
                builder.ConnectionString = fullconstring;

                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "****";
                }

                return builder.ConnectionString;
            }
            catch { }
            // An unparseable string or an unknown keyword makes the ConnectionString assignment
            // throw, which ends up here as an empty string.
            return string.Empty;
        }

        #region Rotate Image

        /// <summary>
        /// This overload always passes dispose as true, so the caller's source image is disposed
        /// and must not be used after the call.
        /// </summary>
        public static System.Drawing.Image Rotate(this System.Drawing.Image image, double angle, ScalingMode mode = ScalingMode.Overflow)
        {
            return Rotate(image, angle, true, mode);
        }

        /// <summary>
        /// In Overflow mode the canvas grows to the rotated image's bounding box; in any other mode
        /// it keeps the source size and corners may be cut off.
        /// </summary>
        public static System.Drawing.Image Rotate(this System.Drawing.Image image, double angle, bool dispose, ScalingMode mode = ScalingMode.Overflow)
        {
            int width = image.Width;
            int height = image.Height;


            if (mode == ScalingMode.Overflow)
            {
                // Folds any angle into 0..180: for -30, -30 % 180 is -30, plus 180 gives 150, and
                // 150 % 180 stays 150.
                var a = (angle % 180 + 180) % 180;
                double r = System.Math.Sqrt(System.Math.Pow(image.Width, 2) + System.Math.Pow(image.Height, 2));
                // Using the diagonal r and its angle θ = atan(h/w), sin(θ + a)·r equals h·cos a +
                // w·sin a, the rotated height; for a 200x100 image at 90 degrees θ is about 26.57,
                // giving sin(116.57)·223.6 = 200. Angles past 90 are mirrored to 180 - a because
                // the box for 150 degrees matches the box for 30.
                height = (int)(System.Math.Sin((System.Math.Atan(image.Height / (double)image.Width) * 180 / System.Math.PI + (a > 90 ? 180 - a : a)) * System.Math.PI / 180) * r);
                // Likewise cos(a - θ)·r equals w·cos a + h·sin a, the rotated width; for the same
                // 200x100 image at 90 degrees it gives cos(63.43)·223.6 = 100. A 100x100 image at
                // 45 degrees gives about 141 on both sides.
                width = (int)(System.Math.Cos((System.Math.Atan(-(double)image.Height / (double)image.Width) * 180 / System.Math.PI + (a > 90 ? 180 - a : a)) * System.Math.PI / 180) * r);
            }

            var bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The three transforms compose so the source's center lands on the canvas center:
                // shift the image so its center sits at the origin, rotate about the origin, then
                // move to the middle of the new bitmap. Without the first shift the rotation would
                // pivot on the top-left corner.
                g.TranslateTransform(-(float)image.Width / 2, -(float)image.Height / 2, MatrixOrder.Prepend);
                g.RotateTransform((float)angle, MatrixOrder.Append);
                g.TranslateTransform(bitmap.Width / 2f, bitmap.Height / 2f, MatrixOrder.Append);
                g.DrawImage(image, 0, 0);
            }

            // Disposal comes only after drawing, because DrawImage still reads the source; the
            // returned bitmap is new and belongs to the caller.
            if (dispose)
            {
                image.Dispose();
            }
            return bitmap;
        }


        #endregion
        /// <summary>
        /// Compares dot-separated parts from left to right, over as many parts as HigherVersion
        /// has. A part that is not a number, or is missing from LowerVersion, counts as 0. The
        /// first unequal part decides, and equal versions give false. Example: "1.2.9" against
        /// "1.10": part 0 is equal, then 2 &lt; 10, so true. "1.2" against "1.2.1" is true because
        /// the missing third part is 0, while "1.2.1" against "1.2" is false because extra parts in
        /// LowerVersion are never read.
        /// </summary>
        public static bool isNewerThanCompareVersion(string LowerVersion, string HigherVersion)
        {
            try
            {


                string[] NewVer = HigherVersion.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                string[] CurrentVer = LowerVersion.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                for (int x = 0; x < NewVer.Count(); x++)
                {
                    int Nv = 0, Cv = 0;
                    try
                    {
                        Nv = Convert.ToInt32(NewVer[x]);
                    }
                    catch (Exception) { Nv = 0; }

                    try
                    {
                        Cv = Convert.ToInt32(CurrentVer[x]);
                    }
                    catch (Exception) { Cv = 0; }

                    if (Cv < Nv)
                        return true;
                    if (Cv > Nv)
                        return false;
                }
            }
            catch (Exception) { }

            // Equal versions, an empty HigherVersion and a null argument (caught by the outer try)
            // all end here as false.
            return false;
        }        
        #region Clone refrence types        
        /// <summary>
        /// Builds a new array holding the Clone result of each element at the same index; a null
        /// element throws when Clone is called on it.
        /// </summary>
        public static T[] Clone<T>(this T[] array) where T : ICloneable<T>
        {
            var result = new T[array.Length];            
            for (int i = 0; i < array.Length; i++)
            {
                result[i] = array[i].Clone();
            }            
            return result;
        }

        /// <summary>
        /// As an iterator this runs lazily: nothing is cloned, and a null sequence is not noticed,
        /// until enumeration starts, and each new enumeration clones every item again.
        /// </summary>
        public static IEnumerable<T> Clone<T>(this IEnumerable<T> items) where T : ICloneable<T>
        {                    
            foreach (T item in items)
            {
                yield return item.Clone();
            }
        }
        #endregion
        #region Conversion Methods
        /// <summary>
        /// This lock only affects ConvertDegreesToRadians; each locked method in the class has its
        /// own lock object.
        /// </summary>
        private static object DegToRadLock = new object();
        /// <summary>
        /// Example: 180 gives π and 90 gives π/2.
        /// </summary>
        public static double ConvertDegreesToRadians(double angle)
        {
            lock (DegToRadLock)
            {
                // angle = degree(s) in radians
                return (System.Math.PI / 180) * angle;
            }
        }
        private static object RadToDegLock = new object();
        /// <summary>
        /// Private, so it can only be used inside this class; π gives 180.
        /// </summary>
        private static double ConvertRadiansToDegrees(double angle)
        {
            lock (RadToDegLock)
            {
                // angle = radian(s) in degrees
                return (180.0 / System.Math.PI) * angle;
            }
        }
        private static object DoubleFromStringLock = new object();
        /// <summary>
        /// Returns 0.0 both for a real zero and for any text that cannot be parsed, including null,
        /// since every parse failure is swallowed.
        /// </summary>
        public static double GetDoubleFromString(string strDouble)
        {
            lock (DoubleFromStringLock)
            {
                double ConvertedValue = 0.0;

                try
                {
                    // Tries the current culture first and falls back to the invariant culture,
                    // where the decimal separator is a period.
                    if (!double.TryParse(strDouble, out ConvertedValue))
                        ConvertedValue = double.Parse(strDouble, CultureInfo.InvariantCulture);
                }
                catch
                {
                }

                // A zero result gets one more invariant-culture attempt; for "abc" every attempt
                // fails and the method returns 0.
                if (ConvertedValue == 0.0)
                    try
                    {
                        ConvertedValue = double.Parse(strDouble, CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }

                return ConvertedValue;
            }
        }        
        /// <summary>
        /// Returns the default value a property of the given type should take. typeof(int?) is a
        /// value type whose first generic argument is primitive, so it yields a boxed int 0 rather
        /// than null. typeof(Guid?) and any type whose first generic argument is named Guid yield
        /// Guid.Empty. A plain value type such as int or DateTime yields its default instance, and
        /// any other reference type yields null.
        /// </summary>
        public static object GetDefaultTypedObject(Type type)
        {
            if (type.IsValueType
                && type.GenericTypeArguments.Count() > 0
                && type.GenericTypeArguments[0].IsPrimitive)
            {
                return Activator.CreateInstance(type.GenericTypeArguments[0]);
            }

            else if (type.GenericTypeArguments.Count() > 0 && type.GenericTypeArguments[0].Name == "Guid")
            {
                return new Guid();
            }
            else if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }
        #endregion
        #region Directory Functions
        /// <summary>
        /// Creates the folder if needed and grants the access rule either way; it returns true
        /// whenever nothing throws, and exceptions from creation or from changing the security
        /// descriptor reach the caller.
        /// </summary>
        public static bool Check_Create_Directory_Allow_Public_Access(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);

                if (Directory.Exists(path))
                {
                    GrantAccess(path);
                    return true;
                }
            }
            else
                GrantAccess(path);

            return true;
        }

        /// <summary>
        /// Adds an Allow rule giving BUILTIN\Users Modify rights. ContainerInherit and
        /// ObjectInherit extend it to subfolders and files. NoPropagateInherit stops it at the
        /// folder's immediate children, so grandchildren do not get it. The new descriptor only
        /// takes effect when SetAccessControl writes it back.
        /// </summary>
        static bool GrantAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();
            SecurityIdentifier Users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(Users,
                                                                              System.Security.AccessControl.FileSystemRights.Modify,
                                                                              System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                                                        System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                                                                              System.Security.AccessControl.AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
            return true;
        }

        #endregion
        #region Serialization

        private static object Internal_DeserializeLock = new object();
        public static T Internal_Deserialize<T>(string toDeserialise)
        {
            lock (Internal_DeserializeLock)
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                // XDocument.Parse runs first, so malformed XML fails with an XmlException before
                // the serializer sees it; the serializer then reads from the root element.
                using (XmlReader Reader = XDocument.Parse(toDeserialise).Root.CreateReader())
                {
                    return (T)Serializer.Deserialize(Reader);
                }
            }
        }
        private static object Internal_SerializeLock = new object();
        /// <summary>
        /// The XmlWriter must be disposed, which ends the using statement, before ToString, so that
        /// its output is complete inside the XDocument. XDocument.ToString leaves out the XML
        /// declaration.
        /// </summary>
        public static string Internal_Serialize<T>(T toSerialise)
        {
            lock (Internal_SerializeLock)
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                XDocument _XDoc = new XDocument();
                using (XmlWriter Writer = _XDoc.CreateWriter())
                    Serializer.Serialize(Writer, toSerialise);

                return _XDoc.ToString();
            }
        }

        #endregion

        /// <summary>
        /// The attribute is found by looking up the field named by the value's ToString, so this
        /// only works for a value equal to a single named member. A member without a
        /// DescriptionAttribute returns its own name.
        /// </summary>
        public static string GetDescriptionFromEnumValue(Enum value)
        {            
            DescriptionAttribute attribute = value.GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;            
            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// Matches the description exactly and case-sensitively. When nothing matches it returns
        /// default(T), the zero value, even if no member has that value. If two members share the
        /// description, SingleOrDefault throws InvalidOperationException.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException();
            }            
            var field = type.GetFields()
                .SelectMany(f => f.GetCustomAttributes(typeof(DescriptionAttribute), false), (f, a) => new { Field = f, Att = a})
                .SingleOrDefault(a => ((DescriptionAttribute)a.Att).Description == description);
            // GetRawConstantValue yields the boxed underlying integer, which unboxes directly to
            // the enum type T.
            return field == null ? default(T) : (T)field.Field.GetRawConstantValue();
        }

        /// <summary>
        /// Picks a number with exactly RandomNumberLength digits that is not in ExcludeList. Length
        /// 3 builds "100" and "999", so the pool is 100..999 minus the exclusions, and length 1 or
        /// less gives 1..9. Lengths of 10 and above overflow Convert.ToInt32 and throw
        /// OverflowException.
        /// </summary>
        public static int GenerateRandomNumber(HashSet<int> ExcludeList, int RandomNumberLength)
        {

            int _min = 0, _max = 0;
            string stringmin = "";
            string stringmax = "";
            for (int x = 0; x < (RandomNumberLength - 1); x++)
            {
                stringmin += "0";
                stringmax += "9";
            }

            _min = Convert.ToInt32("1" + stringmin);
            _max = Convert.ToInt32("9" + stringmax);

            // The query is deferred, so Count and ElementAt below each rerun the filter over the
            // whole range.
            var rangeR = Enumerable.Range(_min, _max - _min + 1).Where(i => !ExcludeList.Contains(i));

            var rand = new Random();
            // If every number is excluded, Count is 0, Next(0, 0) returns 0, and ElementAt(0)
            // throws ArgumentOutOfRangeException.
            int index = rand.Next(0, rangeR.Count());

            return rangeR.ElementAt(index);
        }

        #region Serializing / Deserializing extensions

        private static object DeserializeLock = new object();
        /// <summary>
        /// Reads from a StringReader, so an encoding named in the XML declaration has no effect on
        /// how the text is read.
        /// </summary>
        public static T Deserialize<T>(this string toDeserialize)
        {
            lock (DeserializeLock)
            {
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                using (StringReader Reader = new StringReader(toDeserialize))
                {
                    return (T)Serializer.Deserialize(Reader);
                }
            }
        }
        private static object SerializeLock = new object();
        /// <summary>
        /// The serializer is built from the runtime type, not T, so a derived object is written
        /// with its own root element; reading it back through Deserialize&lt;T&gt; needs T to be
        /// that type. A null value throws at GetType. StringWriter reports UTF-16, so the
        /// declaration says utf-16.
        /// </summary>
        public static string Serialize<T>(this T toSerialize)
        {
            lock (SerializeLock)
            {
                XmlSerializer Serializer = new XmlSerializer(toSerialize.GetType());
                using (StringWriter textWriter = new StringWriter())
                {
                    Serializer.Serialize(textWriter, toSerialize);
                    return textWriter.ToString();
                }
            }
        }

        private static object DeserializeLock1 = new object();
        /// <summary>
        /// A null encoding means Encoding.Default. The string is encoded into bytes and the
        /// serializer reads those bytes. Flush must come before rewinding, or the StreamWriter's
        /// buffer would leave the stream empty or short.
        /// </summary>
        public static T Deserialize<T>(this string toDeserialize, Encoding encoding)
        {
            lock (DeserializeLock1)
            {
                if (encoding == null)
                {
                    encoding = System.Text.Encoding.Default;
                }
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                using (MemoryStream _ms = new MemoryStream())
                {
                    using (StreamWriter _sw = new StreamWriter(_ms, encoding))
                    {
                        _sw.Write(toDeserialize);
                        _sw.Flush();
                        _ms.Position = 0;
                        return (T)Serializer.Deserialize(_ms);
                    }                    
                }
            }
        }
        private static object SerializeLock1 = new object();
        /// <summary>
        /// Unlike the StringWriter overload, this one builds the serializer from the declared type
        /// T. The XML is written as bytes in the given encoding, so its declaration names that
        /// encoding, and the stream is rewound and decoded back into a string with the same
        /// encoding.
        /// </summary>
        public static string Serialize<T>(this T toSerialize, Encoding encoding)
        {
            lock (SerializeLock1)
            {
                if (encoding == null)
                {
                    encoding = System.Text.Encoding.Default;
                }
                XmlSerializer Serializer = new XmlSerializer(typeof(T));
                using (MemoryStream _ms = new MemoryStream())
                {
                    using (StreamWriter sw = new StreamWriter(_ms, encoding))
                    {
                        Serializer.Serialize(sw, toSerialize);
                        _ms.Position = 0;
                        return new StreamReader(_ms, encoding).ReadToEnd();
                    }
                }
            }
        }

        #endregion

        #region Network Stuff

        /// <summary>
        /// Tries five sources in turn and stops at the first non-empty one: DNS host name, the
        /// Windows Forms computer name, Environment.MachineName, the current Windows account name
        /// and the COMPUTERNAME variable. An exception in any step skips the remaining ones and
        /// returns "".
        /// </summary>
        public static string GetLocalMachineName()
        {
            try
            {
                string localNAme = Dns.GetHostName();
                if (localNAme == null || localNAme == string.Empty)
                {
                    localNAme = SystemInformation.ComputerName;
                }
                if (localNAme == null || localNAme == string.Empty)
                {
                    localNAme = Environment.MachineName;
                }
                if (localNAme == null || localNAme == string.Empty)
                {
                    localNAme = WindowsIdentity.GetCurrent().Name.ToString();
                }
                if (localNAme == null || localNAme == string.Empty)
                {
                    localNAme = Environment.GetEnvironmentVariable("COMPUTERNAME");
                }

                if (!string.IsNullOrEmpty(localNAme))
                    return localNAme;
            }
            catch (Exception) { }

            return "";
        }

        /// <summary>
        /// Appends the domain unless the host name already contains it, using a case-sensitive
        /// substring test. Host "pc1" with domain "corp.local" gives "pc1.corp.local". On a machine
        /// with no domain, DomainName is empty, Contains("") is true, and the bare host name comes
        /// back.
        /// </summary>
        public static string GetFullyQualifiedDomainName()
        {
            try
            {
                string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string hostName = Dns.GetHostName();
                string FQDN = "";
                if (!hostName.Contains(domainName))
                {
                    FQDN = hostName + "." + domainName;
                }
                else
                {
                    FQDN = hostName;
                }
                return FQDN;
            }
            catch (Exception) { }

            return "";
        }
        
        /// <summary>
        /// Lists only IPv4 unicast addresses of interfaces that match the type and are up, in
        /// enumeration order; the array is empty when none match. Nothing is caught here, so errors
        /// from the network APIs reach the caller.
        /// </summary>
        public static string[] GetAllLocalIPv4(NetworkInterfaceType _type)
        {
            List<string> Found = new List<string>();
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType == _type && item.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            Found.Add(ip.Address.ToString());
                        }
                    }
                }
            }
            return Found.ToArray();
        }

        #endregion
        private static object ComressJpgLock = new object();
        /// <summary>
        /// Quality runs from 0 to 100, where lower means stronger compression and a smaller result;
        /// values outside that range throw before any encoding.
        /// </summary>
        public static byte[] GetByteArrayandCompressJpg(Image img, int quality = 50)
        {
            lock (ComressJpgLock)
            {
                if (quality < 0 || quality > 100)
                    throw new ArgumentOutOfRangeException("quality must be between 0 and 100.");

                // Encoder parameter for image quality
                EncoderParameter qualityParam =
                  new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                // Jpeg image codec
                ImageCodecInfo jpegCodec = GetEncoderInfo("image/jpeg");

                // Only one parameter slot is needed, since only quality is set.
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = qualityParam;
                using (MemoryStream _ms = new MemoryStream())
                {
                    img.Save(_ms, jpegCodec, encoderParams);
                    return _ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the first encoder whose MIME type matches exactly, or null when none does.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Get image codecs for all image formats
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
            // Find the correct image codec
            for (int i = 0; i < codecs.Length; i++)
                if (codecs[i].MimeType == mimeType)
                    return codecs[i];

            return null;
        }

        /// <summary>
        /// With both sizes positive the result is stretched to exactly that size. With one size
        /// positive the other follows the aspect ratio: 800x600 with width 400 gives fact 2 and
        /// height 300. With neither positive, X and Y stay 0 and new Bitmap(OrigImg, 0, 0) throws
        /// ArgumentException.
        /// </summary>
        public static Image ResizeImage(Image OrigImg, int New_width = 0, int New_height = 0)
        {
            lock (ResizeImageLock)
            {
                int Y = 0; int X = 0;
                if (New_width > 0 && New_height > 0)
                {
                    Y = New_height;
                    X = New_width;
                }
                else if (New_width > 0)
                {
                    var fact = Convert.ToDouble(Convert.ToDouble(OrigImg.Width) / Convert.ToDouble(New_width));
                    Y = Convert.ToInt32(OrigImg.Height / fact);
                    X = New_width;
                }
                else if (New_height > 0)
                {
                    var fact = Convert.ToDouble(Convert.ToDouble(OrigImg.Height) / Convert.ToDouble(New_height));
                    X = Convert.ToInt32(OrigImg.Width / fact);
                    Y = New_height;
                };

                // When the size would not change, the caller gets the input object itself, so
                // disposing the result also disposes the original.
                if (X == OrigImg.Width && Y == OrigImg.Height)
                {
                    return OrigImg;
                }

                else
                    return new Bitmap(OrigImg, X, Y);
            }
        }


        /// <summary>
        /// Static field initializers run before any static method is called, so declaring this lock
        /// after ResizeImage does not matter.
        /// </summary>
        private static object ResizeImageLock = new object();
        private static object ByteArrayFromImageLock = new object();
        private static object GetImageFromByteArrayLock = new object();
        /// <summary>
        /// The image must not be null here, because RawFormat is read before
        /// GetByteArrayFromImage's own null check. The bytes are encoded in the image's RawFormat.
        /// </summary>
        public static string GetBase64StringFromImage(Image theImage)
        {
            return Convert.ToBase64String(GetByteArrayFromImage(theImage, theImage.RawFormat));
        }

        // Convert Image To Byte Array
        public static byte[] GetByteArrayFromImage(Image theImage, ImageFormat Format)
        {
            // A null image gives an empty array, not null.
            lock (ByteArrayFromImageLock)
            {
                if (theImage != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        theImage.Save(stream, Format);
                        return stream.ToArray();
                    }
                }

                return new byte[0];
            }
        }

        // Convert Byte Array To Image
        static readonly ImageConverter _imageConverter = new ImageConverter();        
        /// <summary>
        /// Null or empty input gives null; bytes that are not a decodable image make ImageConverter
        /// throw.
        /// </summary>
        public static Bitmap GetImageFromByteArray(byte[] byteArray)
        {
            lock (GetImageFromByteArrayLock)
            {
                if (byteArray == null || byteArray.Length == 0)
                {
                    return null;
                }

                var bitmap = (Bitmap)_imageConverter.ConvertFrom(byteArray);
                if (bitmap != null)
                {
                    // A resolution such as 95.9999 fails the integer test and becomes
                    // (int)(96.4999) = 96, while 72 passes and is left as it is.
                    if ((bitmap.HorizontalResolution != (int)bitmap.HorizontalResolution ||
                        bitmap.VerticalResolution != (int)bitmap.VerticalResolution))
                    {
                        // Round a dpi value that has drifted slightly away from the nominal integer value
                        bitmap.SetResolution(
                            (int)(bitmap.HorizontalResolution + 0.5f),
                            (int)(bitmap.VerticalResolution + 0.5f));
                    }
                }
                return bitmap;
            }
        }

        private static object IconToBytesLock = new object();
        
        /// <summary>
        /// Writes the icon in ICO format into memory; a null icon throws.
        /// </summary>
        public static byte[] IconToBytes(Icon icon)
        {
            lock (IconToBytesLock)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    icon.Save(ms);
                    return ms.ToArray();
                }
            }
        }

        private static object BytesToIconLock = new object();
        /// <summary>
        /// A null array throws from the MemoryStream constructor, and data that is not an icon
        /// throws from the Icon constructor.
        /// </summary>
        public static Icon BytesToIcon(byte[] bytes)
        {
            lock (BytesToIconLock)
            {
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    return new Icon(ms);
                }
            }
        }

        private static object ColorfromStringLock = new object();
        
        /// <summary>
        /// ColorConverter accepts known color names, "#RRGGBB" hex and comma-separated component
        /// lists. Empty, null or unrecognized text returns Color.Empty, so callers should check
        /// IsEmpty rather than catch.
        /// </summary>
        public static Color GetColorFromString(string colorString)
        {
            lock (ColorfromStringLock)
            {
                Color color = Color.Empty;
                if (!string.IsNullOrEmpty(colorString))
                {
                    ColorConverter colorConvertor = new ColorConverter();
                    try
                    {
                        color = (Color)colorConvertor.ConvertFromString(colorString);
                    }
                    catch
                    {
                    }
                }
                return color;
            }
        }
        

        /// <summary>
        /// True when both arrays have the same length and equal bytes in order; two nulls count as
        /// equal, and one null against an array does not.
        /// </summary>
        public static bool ByteArrayCompare(byte[] byteArray1, byte[] byteArray2)
        {
            return StructuralComparisons.StructuralEqualityComparer.Equals(byteArray1, byteArray2);
        }

        private static object GetValueInListLock = new object();
        /// <summary>
        /// Get the value of the list item with a specific name
        /// </summary>
        /// <param name="NameValuePairList"></param>
        /// <param name="SettingName"></param>
        /// <returns></returns>
        public static T GetValueInNameValuePairList<T>(List<NameValuePair> NameValuePairList, string SettingName, T DefaultValue = default(T))
        {
            // Takes the first item whose name matches exactly. A null list, no match or a null
            // value all return DefaultValue. The cast unboxes, so the stored type must match T
            // exactly: a boxed int read as long throws InvalidCastException.
            lock (GetValueInListLock)
            {
                if (NameValuePairList != null)
                {
                    var SelectedObject = NameValuePairList.Find(X => X.Name == SettingName)?.Value;

                    if (SelectedObject != null)
                        return (T)SelectedObject;
                }

                return DefaultValue;
            }
        }
        private static object GetValueInListLock2 = new object();
        /// <summary>
        /// Same lookup as the NameValuePair overload, for InternalNameValuePair lists, under a
        /// separate lock.
        /// </summary>
        public static T GetValueInNameValuePairList<T>(List<InternalNameValuePair> NameValuePairList, string SettingName, T DefaultValue = default(T))
        {
            lock (GetValueInListLock2)
            {
                if (NameValuePairList != null)
                {
                    var SelectedObject = NameValuePairList.Find(X => X.Name == SettingName)?.Value;

                    if (SelectedObject != null)
                        return (T)SelectedObject;
                }

                return DefaultValue;
            }
        }
        private static object UpdateValueInListLock = new object();
        /// <summary>
        /// Update existing value with another value of the same type
        /// </summary>
        /// <param name="NameValuePairList"></param>
        /// <param name="SettingName"></param>
        /// <param name="SettingsValue"></param>
        /// <returns>True or False if the item has been updated</returns>
        public static bool UpdateValueInNameValuePairList(ref List<NameValuePair> NameValuePairList, string SettingName, object SettingsValue)
        {
            // Only the first item with a matching name is changed in place, and nothing is added
            // when the name is missing. Any object is stored, and its type is not compared with
            // the old value.
            lock (UpdateValueInListLock)
            {
                if (NameValuePairList != null)
                {
                    var SelectedObject = NameValuePairList.Find(X => X.Name == SettingName);

                    if (SelectedObject != null)
                    {
                        SelectedObject.Value = SettingsValue;
                        return true;
                    }

                }
            }
            return false;
        }
        private static object UpdateValueInListLock2 = new object();
        /// <summary>
        /// Same update as the NameValuePair overload, for InternalNameValuePair lists, under a
        /// separate lock.
        /// </summary>
        public static bool UpdateValueInNameValuePairList(ref List<InternalNameValuePair> NameValuePairList, string SettingName, object SettingsValue)
        {
            lock (UpdateValueInListLock2)
            {
                if (NameValuePairList != null)
                {
                    var SelectedObject = NameValuePairList.Find(X => X.Name == SettingName);

                    if (SelectedObject != null)
                    {
                        SelectedObject.Value = SettingsValue;
                        return true;
                    }

                }
            }
            return false;
        }
        private static object GetIPFromURLLock = new object();
        /// <summary>
        /// The URL's host must be a literal IP address: a host name makes IPAddress.Parse throw
        /// FormatException, and an invalid URL throws UriFormatException from the Uri constructor.
        /// </summary>
        public static IPAddress GetIPFromURL(string _URL)
        {
            lock (GetIPFromURLLock)
            {
                Uri myUri = new Uri(_URL);
                return IPAddress.Parse(myUri.GetComponents(UriComponents.Host, UriFormat.Unescaped));

            }
        }
        private static object GetIPFromURLLock2 = new object();
        /// <summary>
        /// Resolves the name through DNS and prefers an address of the requested family, IPv4
        /// unless favorIpV6 is set. Otherwise it takes the first address of any family, and null
        /// comes back only when resolution returns nothing. Resolution failures throw.
        /// </summary>
        public static IPAddress DNSAddressToIPAddress(string hostNameOrAddress, bool favorIpV6 = false)
        {
            lock (GetIPFromURLLock2)
            {
                AddressFamily favoredFamily = favorIpV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                IPAddress[] allAddresses = Dns.GetHostAddresses(hostNameOrAddress);
                return allAddresses.FirstOrDefault(addr => addr.AddressFamily == favoredFamily) ??
                     allAddresses.FirstOrDefault();
            }
        }
        /// <summary>
        /// Scales the image to the largest size that fits the box while keeping its aspect ratio.
        /// For a 400x300 box (ratio 1.33) and an 800x400 image (ratio 2) the box is relatively
        /// taller, so the width stays 400 and the height becomes 200. A 300x600 image (ratio 0.5)
        /// keeps height 300 and gets width 150.
        /// </summary>
        public static bool ResizeImagetoFitPictureBox(Bitmap _ImageToDisplay, PictureBox _PictureBoxToDisplayImage)
        {
            double w, h;
            if (_PictureBoxToDisplayImage.Visible && _PictureBoxToDisplayImage.Height > 0)
            {
                //calculating the two ratios
                var r1 = Convert.ToDouble(_PictureBoxToDisplayImage.Width) / (double)_PictureBoxToDisplayImage.Height;
                var r2 = Convert.ToDouble(_ImageToDisplay.Width) / (double)_ImageToDisplay.Height;

                //assigning the maximum size allowed
                w = _PictureBoxToDisplayImage.Width;
                h = _PictureBoxToDisplayImage.Height;

                //comparing the two ratios and adjusting w and h
                if (r1 > r2)
                    w = h * r2;
                else
                    h = w / r2;

                // Invoke runs the assignment synchronously on the control's UI thread, so the new
                // image is set before true is returned; a control without a created handle makes
                // Invoke throw.
                _PictureBoxToDisplayImage.Invoke(new System.Action(() =>
                _PictureBoxToDisplayImage.Image = new Bitmap(_ImageToDisplay, new Size(Convert.ToInt32(w), Convert.ToInt32(h)))));

                return true;
            }

            // A hidden box or one with zero height is left unchanged and gives false.
            return false;
        }

        /// <summary>
        /// Copies each pair into an ExpandoObject so the names can be read as dynamic properties; a
        /// repeated name makes Add throw ArgumentException.
        /// </summary>
        public static dynamic GetDynamicObject(List<NameValuePair> PropertyList)
        {
            IDictionary<string, object> expandoObject = new ExpandoObject();
            foreach (NameValuePair obj in PropertyList)
            {
                expandoObject.Add(obj.Name, obj.Value);
            }

            return expandoObject;
        }

        /// <summary>
        /// Same copy from a dictionary, whose keys are already unique.
        /// </summary>
        public static dynamic GetDynamicObject(Dictionary<string, object> properties)
        {
            IDictionary<string, object> expandoObject = new ExpandoObject();
            foreach (KeyValuePair<string, object> obj in properties)
            {
                expandoObject.Add(obj.Key, obj.Value);
            }

            return expandoObject;
        }

        /// <summary>
        /// Same copy as GetDynamicObject, but into a CustomDictionary through its Add method.
        /// </summary>
        public static CustomDictionary GetDynamicDictionary(List<NameValuePair> PropertyList)
        {
            CustomDictionary expandoObject = new CustomDictionary();
            foreach (NameValuePair obj in PropertyList)
            {
                expandoObject.Add(obj.Name, obj.Value);
            }

            return expandoObject;
        }
        /// <summary>
        /// Returns a list of NameValuePairs with the value being the name from the given Enumerator class.
        /// </summary>
        /// <typeparam name="T">The Type to convert.</typeparam>
        /// <returns></returns>
        public static List<NameValuePair> GetListOfNameValuesInEnumerator<T>()
        {
            // Each entry's name is the member's ToString and its value is the boxed enum member,
            // in the order Enum.GetValues returns them; a non-enum T throws ArgumentException.
            List<NameValuePair> nvpList = new List<NameValuePair>();
            // build a list of items from the enumeration
            foreach (Object o in Enum.GetValues(typeof (T))) 
                nvpList.Add(new NameValuePair(o.ToString(), o));
            return nvpList;
        }
        private static object GetNameEnumLock = new object();
        /// <summary>
        /// IsDefined matches names case-sensitively, so Parse's ignoreCase never comes into play:
        /// "red" for a member Red falls back to Default, and so does a numeric string such as "1".
        /// Default is converted even if no member has that value.
        /// </summary>
        public static T GetEnum<T>(string EnumName, int Default = 0)
        {
            lock (GetNameEnumLock)
            {
                if (Enum.IsDefined(typeof(T), EnumName))
                    return (T)Enum.Parse(typeof(T), EnumName, true);

                return (T)Enum.ToObject(typeof(T), Default);
            }
        }
        private static object GetIntEnumLock = new object();
        /// <summary>
        /// Enum.IsDefined requires the int to match T's underlying type, so an enum based on byte
        /// or long throws ArgumentException here. A combination of flags that is not itself a
        /// member falls back to Default.
        /// </summary>
        public static T GetEnum<T>(int EnumValue, int Default = 0)
        {
            lock (GetIntEnumLock)
            {
                if (Enum.IsDefined(typeof(T), EnumValue))
                    return (T)Enum.ToObject(typeof(T), EnumValue);
                else
                    return (T)Enum.ToObject(typeof(T), Default);
            }
        }

        private static object ListLock = new object();
        /// <summary>
        /// Merges two settings lists into new pair objects, leaving both inputs unchanged. Old
        /// names come first in their old order, each taking the new list's value when it is
        /// non-null and otherwise keeping the old value. Names found only in the new list follow in
        /// its order, null values included. Example: old {A=1, B=2} and new {B=null, C=3} give
        /// {A=1, B=2, C=3}.
        /// </summary>
        public static List<NameValuePair> NameValuePair_CompareAndAdd(List<NameValuePair> OldList, List<NameValuePair> NewList)
        {
            lock (ListLock)
            {
                List<NameValuePair> result = new List<NameValuePair>();

                foreach (var NVP in OldList)
                {                                        
                    //Create container for return value
                    NameValuePair NVP_Container = new NameValuePair();
                    //Set Name property of return container.
                    NVP_Container.Name = NVP.Name;
                    // Grab value in new list with the same name
                    var NVP_Match_NameForValue = NewList.Find(X => X.Name == NVP.Name);
                                        
                    if (NVP_Match_NameForValue != null) //if match is found...
                    {
                        //null check new list’s value.
                        var returnvalue = NVP_Match_NameForValue.Value;
                        // Both values are typed object, so != compares references: two separately
                        // boxed 5s count as different and the new one is taken, which yields the
                        // same value either way.
                        if (returnvalue != null && returnvalue != NVP.Value) //if new list’s value isn’t null and is different than the old, use it.
                        {
                            NVP_Container.Value = returnvalue;
                        }
                        else //use the old list’s value
                        {
                            NVP_Container.Value = NVP.Value;
                        }
                    }
                    else
                    {
                        NVP_Container.Value = NVP.Value;
                    }
                    result.Add(NVP_Container);
                }
                //check if new list has more NVP's Insert them                                
                foreach (var NVP in NewList)
                {
                    // The search runs over result, which already holds every old name, so only
                    // names missing from the old list are added, and a name repeated in the new
                    // list is added once.
                    if (result.FindIndex(X => X.Name == NVP.Name) == -1)
                    {
                        NameValuePair NVP_Container = new NameValuePair();
                        //Set Name property of return container.
                        NVP_Container.Name = NVP.Name;
                        NVP_Container.Value = NVP.Value;
                        result.Add(NVP_Container);
                    }
                }

                return result;
            }
        }
    }

        
}
