// Stand-in for Microsoft.Devices.VibrateController, the phone's vibration motor (a device):
// it only tells on the console how long the phone would vibrate.
using System;

namespace Microsoft.Devices
{
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
            Console.WriteLine("Vibrate " + duration.TotalMilliseconds + " ms");
        }
    }
}
