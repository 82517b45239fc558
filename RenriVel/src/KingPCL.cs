/*
 * Fills the IRenriVel hooks with fixed values: English texts set by Translate, the app name and
 * key strings, the type for resource lookups and two colour tuples.
 */
using System;
using ZenvoNix;

namespace RenriVel{
	/// <summary>
	/// Supplies this app's texts, name, key and theme colours to the shared game code through the
	/// IRenriVel overrides.
	/// </summary>
	public class KingPCL:IRenriVel{
		public KingPCL ()
		{
		}

        /// <summary>
        /// Assigns English strings to the inherited Tr fields, replacing whatever they held before
        /// the call.
        /// </summary>
        public override void Translate()
        {
            TrNo = "No";
            TrEndOfGame = "The game is over";
            TrWouldYouLikeToRestart = "Play again ?";
            TrYouGetABadge = "You get a new badge";
            TrLevel = "Level";
            TrFamily = "Family";
            TrKontroll = "Check It";
        }
        /// <summary>
        /// Returns this class itself, as GetBasicFileAssemblyType does, so both resolve to the
        /// assembly holding KingPCL.
        /// </summary>
        public override Type GetImageAssemblyType()
        {
            return typeof(KingPCL);
        }
        public  override string GetApplicationName()
        {
            return "WelnozoKing";
        }
        public override string GetAppKey()
        {
            return "YOUR_APP_KEY";
        }
        public override Type GetBasicFileAssemblyType()
        {
            return typeof(KingPCL);
        }

        /// <summary>
        /// Every tuple value lies between 0 and 255, and both colours end in 255.
        /// </summary>
        public override Tuple<int, int, int, int> GetDarkColor()
        {
            return new Tuple<int, int, int, int>(178, 0, 1, 255);
        }
        public override Tuple<int, int, int, int> GetLightColor()
        {
            return new Tuple<int, int, int, int>(255, 230, 184, 255);
        }
	}
}
