/*
 * Exercises the core utility helpers with xUnit facts covering version comparison, random numbers
 * with exclusions, image resize and rotation, XML serialization with an explicit encoding, and
 * grey pixel buffers turned into bitmaps. It also covers reflection walks over a parent/child
 * cycle and whether stopped timers restart and can be garbage collected. The timer fact creates
 * its timers in a separate non-inlined helper so they are unreachable by the time it forces
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;
using Xunit;

namespace SolvaVex.Core.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void VersionCompareIsTrueOnlyForANewerVersion()
        {
            // True only when the second argument is higher: 1.3.0 beats 1.2.9 at the minor part
            // despite the smaller patch number, while a lower or equal second version gives false.
            Assert.True(Utils.isNewerThanCompareVersion("1.2.9", "1.3.0"));
            Assert.False(Utils.isNewerThanCompareVersion("2.0.0", "1.5.0"));
            Assert.False(Utils.isNewerThanCompareVersion("1.3.0", "1.3.0"));
        }

        [Fact]
        public void RandomNumberHasTheRequestedDigitsAndSkipsTheExcluded()
        {
            // Repeated because the result is random; one draw could not show the bounds.
            for (int i = 0; i < 50; i++)
            {
                Assert.InRange(Utils.GenerateRandomNumber(new HashSet<int>(), 1), 1, 9);
                // Three digits span 100 to 999, but 100 is excluded, so the lowest allowed result
                // is 101.
                Assert.InRange(Utils.GenerateRandomNumber(new HashSet<int> { 100 }, 3), 101, 999);
            }
            // Range(11, 89) excludes 11 through 99, leaving 10 as the only two-digit value, so the
            // result is fixed.
            Assert.Equal(10, Utils.GenerateRandomNumber(new HashSet<int>(Enumerable.Range(11, 89)), 2));
        }

        [Fact]
        public void ResizeAndRotateGiveTheRequestedSize()
        {
            // The target size is taken as given, so 40x30 becomes 40x10 without keeping the aspect
            // ratio.
            Assert.Equal(new Size(40, 10), Utils.ResizeImage(new Bitmap(40, 30), 40, 10).Size);
            // Only checks that opposite angles give the same bounding size, not what that size is.
            Assert.Equal(new Bitmap(40, 20).Rotate(30).Size, new Bitmap(40, 20).Rotate(-30).Size);
            Assert.Equal(new Bitmap(40, 20).Rotate(90).Size, new Bitmap(40, 20).Rotate(-90).Size);
        }

        [Fact]
        public void SerializeWithAnEncodingKeepsNonAsciiText()
        {
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            SettingsDbObject item = new SettingsDbObject { SettingId = "1", SettingName = "Café", SettingValue = "Zürich" };
            string xml = item.Serialize(latin1);
            // The accented text must appear literally in the output string.
            Assert.Contains("Café", xml);
            Assert.Equal("Zürich", xml.Deserialize<SettingsDbObject>(latin1).SettingValue);
        }

        [Fact]
        public void GreyFrameBecomesTheSameGreyImage()
        {
            // 8-bit grey, 6 pixels wide: the 24bpp bitmap pads each 18-byte row to 20.
            byte[] grey = new byte[6 * 3];
            for (int i = 0; i < grey.Length; i++)
            {
                // Values 0 to 170 in steps of 10 differ per pixel, so a row placed at the wrong
                // offset changes the colours.
                grey[i] = (byte)(i * 10);
            }
            InstanceUtils utils = new InstanceUtils();
            Bitmap withStride, plain;
            // This overload is given the source stride of 6 bytes per grey row; the next one is
            // not.
            utils.GetImageFromPixelData(out withStride, 6, 3, 6, PixelFormat.Format8bppIndexed, grey);
            utils.GetImageFromPixelData(out plain, 6, 3, PixelFormat.Format8bppIndexed, grey);
            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 6; x++)
                {
                    // Each grey byte must come back with equal red, green and blue.
                    Assert.Equal(Color.FromArgb(grey[y * 6 + x], grey[y * 6 + x], grey[y * 6 + x]), withStride.GetPixel(x, y));
                    Assert.Equal(withStride.GetPixel(x, y), plain.GetPixel(x, y));
                }
            }
        }

        public class Node
        {
            public string Name { get; set; }
            public Node Parent { get; set; }
            public List<Node> Children { get; set; } = new List<Node>();
            /// <summary>
            /// None of Parent, Children or Kind appears by name in the expected walk results below.
            /// </summary>
            public Type Kind { get; set; } = typeof(Node);
        }

        [Fact]
        public void PropertyWalksStopAtAnObjectAlreadyBeingWalked()
        {
            Node root = new Node { Name = "root" };
            Node child = new Node { Name = "child", Parent = root };
            root.Children.Add(child);

            // The walk goes from child through Parent to root; root's Children leads back to
            // child, which is already being walked, so it stops after two names.
            Assert.Equal("Name = child ; Name = root", ReflectionHelper.GetPropertiesString(child));
            Assert.Equal(new[] { "Name", "Name" }, ReflectionHelper.GetObjectProperties(child).Select(p => p.Name));
            Assert.Equal(new object[] { "child", "root" }, new ReflectObject().GetObjectProperties(child).Select(p => p.Value));
        }

        /// <summary>
        /// Not inlined, so the timers stay local to this frame and are unreachable once it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference[] StartAndStopTimers(ManualResetEventSlim ticked)
        {
            // Each starts again after a stop.
            TimerInstance timer = new TimerInstance(50);
            timer.TimerInstance_Has_Ticked += (s, e) => ticked.Set();
            // Stopping before the first start makes each start below a start after a stop.
            timer.Stop_TimerInstance();
            timer.Start_TimerInstance(-1);
            Assert.True(ticked.Wait(5000));
            timer.Stop_TimerInstance();

            TimerInstance_Seconds seconds = new TimerInstance_Seconds(1);
            seconds.TimerInstance_Has_Ticked += (s, e) => ticked.Set();
            seconds.Stop_TimerInstance();
            // The event is still set from the first timer, so without this the wait would return
            // at once.
            ticked.Reset();
            seconds.Start_TimerInstance(-1);
            Assert.True(ticked.Wait(5000));
            seconds.Stop_TimerInstance();
            return new[] { new WeakReference(timer), new WeakReference(seconds) };
        }

        [Fact]
        public void StoppedTimersStartAgainAndAreReleased()
        {
            using (ManualResetEventSlim ticked = new ManualResetEventSlim())
            {
                WeakReference[] timers = StartAndStopTimers(ticked);
                // Several rounds let objects kept alive until finalization be collected too.
                for (int i = 0; i < 3; i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                Assert.False(timers[0].IsAlive || timers[1].IsAlive);
            }
        }
    }
}
