using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Holds the running state of VariableThreadSleep, so each loop that uses it needs its own
    /// instance; calls from several threads would share the same counters.
    /// </summary>
    public class InstanceUtils
    {
        int Hits = 0;
        int PrevDelayMs = 0;
        int PrevDeviation = 0;
        int PrevAdjustment = 0;
        /// <summary>
        /// Starts at construction, so the first sample window also counts the time before the first
        /// call.
        /// </summary>
        private DateTime LastSample = DateTime.Now;

        // fills a list of all of the files within the specified directory & sub directories
        // optional: File name and Extension
        // optional:file extension
        public List<String> Files_In_This_Directory_And_Sub_Directories(out bool Error, out string Status,
            string Start_Path, string File_Name_And_Extension = "", string File_Extension = "")
        {
            var filesFound = new List<String>();
            Error = false;
            Status = "OK";
            // A null or empty path is the only case reported as an error. A path that is neither
            // an existing directory nor an existing file returns an empty list with Status "OK".
            if (!string.IsNullOrEmpty(Start_Path))
            {
                if (Directory.Exists(Start_Path))
                {
                    // Recurses into every subdirectory. Exceptions from GetFiles or
                    // GetDirectories, such as access denied, are not caught and end the whole
                    // search.
                    filesFound = ProcessDirectory(Start_Path, File_Name_And_Extension, File_Extension);
                }
                else if (File.Exists(Start_Path))
                {
                    filesFound = ProcessFile(Start_Path, File_Name_And_Extension, File_Extension);
                }

                return filesFound;
            }
            else
            {
                Error = true;
                Status = "Not a valid file or directory - " + Start_Path;
                return filesFound;
            }
        }

        //Finds the file extension (if there is one) and add it the list[]
        //optional: File name and Extension
        //optional:file extension
        private List<String> ProcessDirectory(string targetDirectory, string File_Name_And_Extension,
            string File_Extension)
        {
            var filesFound = new List<String>();

            // Process the list of files found in the directory.
            var fileEntries = Directory.GetFiles(targetDirectory);
            foreach (var fileName in fileEntries)
            {
                filesFound.AddRange(ProcessFile(fileName, File_Name_And_Extension, File_Extension));
            }

            var subdirectoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (var subdirectory in subdirectoryEntries)
            {
                filesFound.AddRange(ProcessDirectory(subdirectory, File_Name_And_Extension, File_Extension));
            }

            return filesFound;
        }

        //Finds the file extension (if there is one) and add it the list[]
        //optional: File name and Extension
        //optional:file extension
        private List<String> ProcessFile(string path, string File_Name_And_Extension, string File_Extension)
        {
            var filesFound = new List<String>();

            // With neither filter, every file matches. A non-empty File_Extension takes
            // precedence, and File_Name_And_Extension is then ignored. Both are exact,
            // case-sensitive comparisons, and the extension includes its dot, so ".jpg" matches
            // "a.jpg" but not "a.JPG".
            if (string.IsNullOrEmpty(File_Extension) && string.IsNullOrEmpty(File_Name_And_Extension))
            {
                filesFound.Add(path);
            }
            else if (!string.IsNullOrEmpty(File_Extension))
            {
                var poss_extension = "";
                if (Path.GetExtension(path) != null)
                {
                    poss_extension = Path.GetExtension(path);
                }

                if (poss_extension == File_Extension)
                {
                    filesFound.Add(path);
                }
            }
            else if (!string.IsNullOrEmpty(File_Name_And_Extension))
            {
                var poss_filename = "";
                if (Path.GetFileName(path) != null)
                {
                    poss_filename = Path.GetFileName(path);
                }

                if (poss_filename == File_Name_And_Extension)
                {
                    filesFound.Add(path);
                }
            }

            return filesFound;
        }


        //breakable delay event like Thread.Sleep()
        //the delay(TotalSecondsWait) can be canceled using the sending ref var
        //allows a quick exit for this method if a interuption.(IF a delay event IS 60 minutes it WILL BE CANCELED)
        //Breakable delay function.
        //bool to be set to 'true' or not to end the breakable delay early.
        //Delay time in seconds
        //Return False if Quit is TRUE, else return TRUE
        public bool Breakable_Delay(ref bool Quit, int TotalSecondsWait)
        {
            // Quit is read only after each one-second wait, so cancelling takes up to a second,
            // and a Quit already true on entry still costs one second. A wait of 0 or less returns
            // true at once.
            for (var currentsec = 0; currentsec < TotalSecondsWait; currentsec++)
            {
                using (var wait = new ManualResetEvent(false)) wait.WaitOne(1000);
                if (TotalSecondsWait == 3600)
                {
                    Quit = true;
                }

                if (Quit)
                {
                    return false;
                }
            }

            return true;
        }

        //breakable Thread.Sleep(object)
        public bool Breakable_Delay(ref bool Quit, TimeSpan TimeToWait_Min_1Sec)
        {
            // The count is compared with TotalSeconds, so partial seconds round up: 2.5 s waits 3
            // s, and any positive span under a second still waits 1 s.
            for (var currentsec = 0; currentsec < TimeToWait_Min_1Sec.TotalSeconds; currentsec++)
            {
                using (var wait = new ManualResetEvent(false)) wait.WaitOne(1000);
                if (Quit)
                {
                    return false;
                }
            }

            return true;
        }

        //inverse breakable delay event like Thread.Sleep()
        //the delay(TotalSecondsWait) can be stopped by sending FALSE instead of TRUE to a ref var
        //inverse Thread.Sleep(object)
        //when sending object INVERSE dely event, you will change the ref bool into FALSE to stop it)
        public bool Breakable_Delay_Inverse(ref bool Run, int TotalSecondsWait)
        {
            // Run is read after each one-second wait, so clearing it stops the delay within a
            // second.
            for (var currentsec = 0; currentsec < TotalSecondsWait; currentsec++)
            {
                using (var wait = new ManualResetEvent(false)) wait.WaitOne(1000);
                if (!Run)
                {
                    return false;
                }
            }

            return true;
        }

        // Potetial issues with Integer overflow!!!
        // see https://social.msdn.microsoft.com/Forums/en-US/45e8d004-f5a0-413a-98ad-1d8523a80b8d/whats-the-most-precise-granular-way-to-crate-a-perfectly-consistent-timer-interval?forum=csharpgeneral
        public void VariableThreadSleep(int aimMs, int SampleSize)
        {
            // Self-correcting sleep for a loop that calls it once per cycle. Every SampleSize
            // calls it measures the real average period, including the caller's own work between
            // calls, and moves PrevDelayMs toward aimMs. With SampleSize of 0 or less, Hits never
            // equals it, so no correction happens.
            var deviation = 0;
            if (PrevDelayMs <= 0)
            {
                PrevDelayMs = aimMs;
                PrevDeviation = aimMs;
            }
            // increment once per call.
            Hits++;
            // wait for sample number of counts to get a benchmark
            if (Hits == SampleSize)
            {
                // diff the time from starting the counter to now
                var dif = DateTime.Now - LastSample;
                // reset sample basis time
                LastSample = DateTime.Now;
                // average time per call
                var average = Convert.ToInt32(dif.TotalMilliseconds / Hits);
                // calculate the average deviation, which should be close to zero. 
                // if the deviation is zero we don't need to alter the internal delay. 
                deviation = aimMs - average;
                // calculate the variance, or actual deviation from zero.
                if (Math.Abs(deviation) < aimMs)
                {
                    // if the deviation was closer to zero than the previous attempt, 
                    // apply the adjustment and deviation again, to mimize the error each call
                    if (Math.Abs(deviation) < Math.Abs(PrevDeviation))
                        PrevDelayMs += PrevAdjustment;
                    else
                    {
                        //tighten the adjustment by 10% to get closer 
                        var adjustment = Convert.ToInt32(deviation * .10);
                        // prepare to apply it
                        PrevAdjustment = adjustment;
                        // apply it
                        PrevDelayMs += PrevAdjustment;
                    }

                    // Example with aimMs 100: the first sample is compared against PrevDeviation
                    // 100, so 10 calls taking 1200 ms (average 120, deviation -20) only add the
                    // initial PrevAdjustment of 0. If the next sample is again -20 it is not
                    // closer, so the adjustment becomes -2 and PrevDelayMs drops to 98. Deviations
                    // under 5 ms round to an adjustment of 0, and samples off by aimMs or more are
                    // ignored.
                    PrevDeviation = deviation;
                }

                Hits = 0;//reset sample hit counter
            }

            //stop prev delay Ms from accidentaly becoming <= 0ms
            if (PrevDelayMs <= 0)
            {
                // aimMs must be positive, because this reset brings back aimMs itself. WaitOne
                // returns at once for 0, blocks forever for -1 and throws for other negatives.
                PrevDelayMs = aimMs;
                PrevDeviation = aimMs;
            }

            //do the Delay
            using (var wait = new ManualResetEvent(false)) wait.WaitOne(PrevDelayMs);
        }


        public byte[] GetByteArrayandCompressJpg(Image img, int quality = 50)
        {
            if (quality < 0 || quality > 100)
            {
                throw new ArgumentOutOfRangeException("quality must be between 0 and 100.");
            }

            // Encoder parameter for image quality
            var qualityParam = new EncoderParameter(Encoder.Quality, (long) quality);
            // Jpeg image codec
            var jpegCodec = GetEncoderInfo("image/jpeg");

            // The JPEG encoder reads quality from this single parameter. The long cast above picks
            // the EncoderParameter overload with the value type quality expects.
            var encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;

            using (var memStream = new MemoryStream())
            {
                img.Save(memStream, jpegCodec, encoderParams);
                return memStream.ToArray();
            }
        }

        // method to get image codec from specified mime type
        private ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // The MIME match is exact and case-sensitive; null comes back when no encoder has that
            // type.
            var encoders = ImageCodecInfo.GetImageEncoders();
            for (var j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                {
                    return encoders[j];
                }
            }

            return null;
        }


        //image to bytearray
        public byte[] GetByteArrayFromImage(Image theImage, ImageFormat Format)
        {
            // If you want the option of MemoryStream improvements
            byte[] imagedata;
            if (theImage != null)
            {
                using (var m = new MemoryStream())
                {
                    theImage.Save(m, Format);
                    imagedata = m.ToArray();
                }

                return imagedata;
            }

            // A null image gives an empty array instead of an exception.
            return new byte[0];
        }


        //image to bytearray
        //return image converted from the original image and return a converted bytearray
        public byte[] ConvertImage(out Bitmap ReturnImage, ImageFormat ReturnFormat, Image OriginalImage)
        {
            var bitmapData = new byte[0];
            if (OriginalImage != null)
            {
                using (var ms = new MemoryStream())
                {
                    var TempImg = OriginalImage;
                    TempImg.Save(ms, ReturnFormat);
                    bitmapData = ms.ToArray();
                }
            }

            // ReturnImage is decoded from the encoded bytes, so it shows any loss from
            // ReturnFormat. With a null OriginalImage the array is empty and ReturnImage is null.
            ReturnImage = GetImageFromByteArray(bitmapData);

            return bitmapData;
        }

        //bytearray convert
        public byte[] ConvertImage(byte[] Imgdata, ImageFormat ReturnFormat)
        {
            var bitmapData = new byte[0];
            using (var ms = new MemoryStream(Imgdata))
            {
                using (var ms2 = new MemoryStream())
                {
                    Image.FromStream(ms).Save(ms2, ReturnFormat);
                    bitmapData = ms2.ToArray();
                }
            }

            return bitmapData;
        }


        //returns Image or null from a byte[] Array.
        public Bitmap GetImageFromByteArray(byte[] InputbyteArray)
        {
            var converter = new ImageConverter();
            Bitmap img = null;
            try
            {
                // Arrays of 0 or 1 byte return null without decoding.
                if (InputbyteArray != null && InputbyteArray.Length > 1)
                {
                    img = (Bitmap) converter.ConvertFrom(InputbyteArray);
                    if (img != null)
                    {
                        // Fractional dpi is rounded to the nearest whole value, e.g. 95.9 becomes
                        // 96; whole values are left alone.
                        if (img.HorizontalResolution != (int) img.HorizontalResolution ||
                            img.VerticalResolution != (int) img.VerticalResolution)
                            // Correct a strange glitch that has been observed in the test program when converting 
                            //  from a PNG file image created by CopyPixelDataTo - the dpi value need not be an integer.
                            img.SetResolution((int) (img.HorizontalResolution + 0.5f),
                                (int) (img.VerticalResolution + 0.5f));
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying the original message and inner exception,
                // so callers can only catch Exception here.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                converter = null;
            }

            return img;
        }


       //Create Bitmap image from raw input data, which is configurable raw as argument.
        //Also Always INVERT THE X and Y  when taking from Getvideo and sending to putVideo.(use the camera Width and Height vars)
        //stride is the row length of the source data; rows are copied one by one when it differs from the bitmap stride.
        public void GetImageFromPixelData(out Bitmap image, int width, int height, int stride, PixelFormat PF, byte[] pixeldata)
        {
            try
            {
                var data = pixeldata;
                //check for a Monochrome(  8bitpp / 1bppindexedi ) signal 
                if (height * width == pixeldata.Count())
                {
                    var oldData = pixeldata;
                    var newData = new byte[height * width * 3];
                    var index = 0;
                    //Change Numerical width & height as needed
                    for (var x = 0; x < height * width; x++)
                    {
                        newData[index] = oldData[x];
                        index++;
                        newData[index] = oldData[x];
                        index++;
                        newData[index] = oldData[x];
                        index++;
                    }

                    data = newData;
                    // The expanded rows are three bytes per pixel.
                    stride = width * 3;
                    PF =
                        PixelFormat
                            .Format24bppRgb; //some cameras that do not straightly support monochrome, can be configured to operate in monochrome through RGB mode.
                }

                image = null;
                var img = new Bitmap(width, height, PF);

                var bitmapData = new BitmapData();

                try
                {
                    // copy the pixeldata into a array
                    var input = new List<byte>(data).ToArray(); // passthrough
                    //
                    bitmapData = img.LockBits(
                        new Rectangle(0, 0, img.Width, img.Height),
                        ImageLockMode.WriteOnly, img.PixelFormat);
                    // Bitmap rows are padded to a multiple of 4 bytes, so the single block copy is
                    // only right when the source rows use the same stride; otherwise rows are
                    // copied one at a time. Example: 24bpp at width 638 has 1914 bytes of pixels
                    // and a bitmap stride of 1916, so with stride 1914 each row copies 1914 bytes
                    // and skips 2 padding bytes in the bitmap.
                    if (bitmapData.Stride == stride)
                    {
                        Marshal.Copy(input, 0, bitmapData.Scan0, data.Length);
                    }
                    else
                    {
                        // Index sums are checked, so an offset beyond int range throws
                        // OverflowException instead of wrapping to a bad address.
                        checked
                        {
                            var sourceIndex = 0;
                            var destIndex = 0;
                            var rowLength = Math.Min(stride, bitmapData.Stride);
                            for (var i = 0; i < height; i++)
                            {
                                Marshal.Copy(input, sourceIndex, (IntPtr) ((long) bitmapData.Scan0 + destIndex),
                                    rowLength);
                                sourceIndex += stride;
                                destIndex += bitmapData.Stride;
                            }
                        }
                    }
                }
                catch (AccessViolationException ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
                finally
                {
                    img.UnlockBits(bitmapData);
                }

                image = img;
            }
            catch (AccessViolationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        //Create Bitmap image from raw input data, which is configurable raw as argument.
        //Also Always INVERT THE X and Y  when taking from Getvideo and sending to putVideo.(use the camera Width and Height vars)
        public void GetImageFromPixelData(out Bitmap image, int width, int height, PixelFormat PF, byte[] pixeldata)
        {
            try
            {
                var data = pixeldata;
                //check for a Monochrome(  8bitpp / 1bppindexedi ) signal 
                if (height * width == pixeldata.Count())
                {
                    var oldData = pixeldata;
                    // Each expanded row is padded to a multiple of 4 bytes, as the bitmap's rows are.
                    var newData = new byte[height * ((width * 3 + 3) / 4 * 4)];
                    var index = 0;
                    //Change Numerical width & height as needed
                    for (var x = 0; x < height * width; x++)
                    {
                        newData[index] = oldData[x];
                        index++;
                        newData[index] = oldData[x];
                        index++;
                        newData[index] = oldData[x];
                        index++;
                        if ((x + 1) % width == 0) index = (index + 3) / 4 * 4;
                    }

                    data = newData;
                    PF =
                        PixelFormat
                            .Format24bppRgb; //some cameras that do not straightly support monochrome, can be configured to operate in monochrome through RGB mode.
                }

                image = null;
                var img = new Bitmap(width, height, PF);

                var bitmapData = new BitmapData();

                try
                {
                    // copy the pixeldata into a array
                    var input = new List<byte>(data).ToArray(); // passthrough
                    //
                    bitmapData = img.LockBits(
                        new Rectangle(0, 0, img.Width, img.Height),
                        ImageLockMode.WriteOnly, img.PixelFormat);
                    // The whole buffer is copied as one block, so its rows must already carry the
                    // bitmap's padding, as an expanded gray frame's rows do.
                    Marshal.Copy(input, 0, bitmapData.Scan0, data.Length);
                }
                catch (AccessViolationException ex)
                {
                    throw new Exception(ex.Message, ex.InnerException);
                }
                finally
                {
                    img.UnlockBits(bitmapData);
                }

                image = img;
            }
            catch (AccessViolationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public Bitmap ConvertToGrayScale(Bitmap Bmp)
        {
            // Works in place on Bmp and returns the same object. Each output channel gets 0.299 R
            // + 0.587 G + 0.114 B, and alpha is kept. Graphics.FromImage throws for indexed pixel
            // formats, so Bmp must not be indexed.
            var attributes = new ImageAttributes();
            var colorMatrixElements = new[]
            {
                new[] {0.299f, 0.299f, 0.299f, 0, 0},
                new[] {0.587f, 0.587f, 0.587f, 0, 0},
                new[] {0.114f, 0.114f, 0.114f, 0, 0},
                new float[] {0, 0, 0, 1, 0},
                new float[] {0, 0, 0, 0, 1}
            };

            attributes.SetColorMatrix(new ColorMatrix(colorMatrixElements));

            using (var graphics = Graphics.FromImage(Bmp))
            {
                graphics.DrawImage(Bmp, new Rectangle(0, 0, Bmp.Width, Bmp.Height),
                    0, 0, Bmp.Width, Bmp.Height, GraphicsUnit.Pixel, attributes);
            }

            return Bmp;
        }


        //can be slow for 3k image
        //convert image to black and white
        //thanks:https://stackoverflow.com/questions/6863970/fast-conversion-of-color-image-to-1-bit-c-sharp-image
        public static Bitmap ConvertTo1Bit(Bitmap input)
        {
            //create a blank bitmap the same size as original
            var result = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);

            //get a grayscale version of the image as a double array (fractions of black)
            var gs = new sbyte[input.Width, input.Height];
            var data = input.LockBits(new Rectangle(0, 0, input.Width, input.Height), ImageLockMode.ReadOnly,
                PixelFormat.Format24bppRgb);
            try
            {
                var scan0 = data.Scan0;
                // Stride is at least width * 3, so every x * 3 + 2 index stays inside the copied
                // row.
                var bpScan0 = new byte[data.Stride];
                for (var y = 0; y < data.Height; y++)
                {
                    Marshal.Copy(scan0, bpScan0, 0, bpScan0.Length);
                    for (var x = 0; x < input.Width; x++)
                    {
                        // The image is locked as 24bpp, so GDI+ converts any source format. Bytes
                        // are stored B, G, R, which is why red is at +2. The grey level 0..1 is
                        // scaled to -32..+32: black gives -32, white +32 and mid grey 0.
                        gs[x, y] = (sbyte) (64 * (GetGreyLevel(bpScan0[x * 3 + 2], bpScan0[x * 3 + 1], bpScan0[x * 3]) -
                                                  0.5));
                    }

                    scan0 += data.Stride;
                }
            }
            finally
            {
                input.UnlockBits(data);
            }


            //loop through all the lines of the original
            var lockedData = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly,
                PixelFormat.Format1bppIndexed);
            try
            {
                var scan0 = lockedData.Scan0;
                for (var y = 0; y < lockedData.Height; y++)
                {
                    // A fresh zeroed buffer for each line means every bit not set below is written
                    // as 0.
                    var row_data = new byte[lockedData.Stride];
                    //loop through each pixel on the line
                    for (var x = 0; x < input.Width; x++)
                    {
                        // A set bit picks palette entry 1, which is white in the default 1bpp
                        // palette, so values above 0 (lighter than mid grey) come out white.
                        bool row_over = gs[x, y] > 0;
                        //if the pixel is "black enough" then set it to bit 1
                        if (row_over) row_data[x / 8] |= (byte) (0b10000000 >> (x % 8));
                        // The error is spread right and down in 7, 3, 5 and 1 sixteenths using
                        // integer division, so pixels must be visited left to right and top to
                        // bottom. Example: gs 20 sets the bit, err = 20 - 32 = -12, and the right
                        // neighbour gets -12 * 7 / 16 = -5.
                        var err = (sbyte) (gs[x, y] - (row_over ? 32 : -32));
                        //and do not "draw" the 0 bits, since the background color if 0 and we are writing to 1bppq image, it is already 0 whereever we dont' write it as 1.
                        //calculate the compensation of this change by comparing the image pixel to 32 if it was toned down
                        //or to -32 if it was brighted up (because bright pixels can not compensate at all by being turned down)
                        //plot the rest of the pixel values, weighted by Floyd–Steinberg coefficients
                        if (x < input.Width - 1)
                        {
                            gs[x + 1, y] += (sbyte) (err * 7 / 16);
                        }

                        if (y < input.Height - 1)
                        {
                            if (x > 0)
                            {
                                gs[x - 1, y + 1] += (sbyte) (err * 3 / 16);
                            }

                            gs[x, y + 1] += (sbyte) (err * 5 / 16);
                            if (x < input.Width - 1)
                            {
                                gs[x + 1, y + 1] += (sbyte) (err / 16);
                            }
                        }
                    }

                    Marshal.Copy(row_data, 0, scan0, lockedData.Stride);
                    //advance the pointer to the next line
                    scan0 += lockedData.Stride;
                }
            }
            finally
            {
                result.UnlockBits(lockedData);
            }

            return result;
        }

        //define a simple grey pallete to help convert from RGB to greyscale
        public static double GetGreyLevel(byte r, byte g, byte b)
        {
            // The weights sum to 1, so the result is 0 for black and 1.0 for white.
            return (r * 0.299 + g * 0.587 + b * 0.114) / 255;
        }


        /// <summary>
        ///     APPROX 30 MICROSECONDS!
        /// </summary>
        public byte[] GetPixelDataFromImage(Bitmap InputImage)
        {
            var oPixelData = new byte[0];
            var oIMGData = new BitmapData();
            try
            {
                oIMGData = InputImage.LockBits(new Rectangle(0, 0, InputImage.Width, InputImage.Height),
                    ImageLockMode.ReadOnly, InputImage.PixelFormat);
                // The buffer includes row padding and keeps the image's own pixel format. For
                // example, 24bpp 638x480 gives 1916 * 480 = 919680 bytes, which the stride
                // overload of GetImageFromPixelData takes back with stride 1916.
                var oImageSize = oIMGData.Stride * oIMGData.Height;
                oPixelData = new byte[oImageSize];
                // walk through according image and copy pixel data to byte[] array 'values'
                Marshal.Copy(oIMGData.Scan0, oPixelData, 0, oImageSize);
            }
            catch (AccessViolationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                //Unlock the pixel data from memory
                InputImage.UnlockBits(oIMGData);
            }

            return oPixelData;
        }

       // Crop Image given the source image and crop size
        public Image cropImage(Image SourceImage, Rectangle CroppedImageRectangle)
        {
            // Copying into a new Bitmap leaves SourceImage untouched and still owned by the
            // caller. Clone throws OutOfMemoryException when the rectangle lies outside the image.
            using (var b = new Bitmap(SourceImage))
            {
                return b.Clone(CroppedImageRectangle, b.PixelFormat);
            }
        }

        //crop function that draws the requested region of the source image onto a new bitmap
        public Bitmap GetCroppedImageFromLargeImage(Image SourceImage, Rectangle CroppedImageRectangle)
        {
            // Only the right and bottom edges are checked. On this null return, SourceImage is not
            // disposed.
            if (SourceImage.Width < CroppedImageRectangle.X + CroppedImageRectangle.Width ||
                SourceImage.Height < CroppedImageRectangle.Y + CroppedImageRectangle.Height)
            {
                return null;
            }

            // SourceImage is disposed when this block ends, so the caller must not use it after a
            // non-null result.
            using (var b1 = SourceImage)
            {
                //dispose of source image b1
                var croppedbitmap = new Bitmap(CroppedImageRectangle.Width, CroppedImageRectangle.Height);
                // Matching the source dpi keeps DrawImage below at one source pixel per
                // destination pixel; otherwise the region would be scaled by the dpi ratio.
                croppedbitmap.SetResolution(b1.HorizontalResolution, b1.VerticalResolution);
                using (var g = Graphics.FromImage(croppedbitmap))
                {
                    // Any part of the rectangle not covered by the source stays black.
                    g.Clear(Color.Black);
                    g.DrawImage(b1, 0, 0, CroppedImageRectangle, GraphicsUnit.Pixel);
                }
                //dispose of graphics g

                return croppedbitmap;
            }
        }
    }
}
