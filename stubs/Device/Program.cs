// The device: starts the app's MainLauncher activity, prints each screen and reads taps from stdin.
using System;

AndroidStandIn.Host.Run(typeof(ZenvoNix.Android.SplashScreen).Assembly, Console.In);
