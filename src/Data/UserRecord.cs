namespace Data
{
	/// <summary>
	/// The user's flags. The isFirst... flags are true until the first time happens (Director.OnChangedItem),
	/// except isFirstPlay, which Director.Start sets true on the first launch.
	/// </summary>
	public class UserRecord
	{
		public bool notice = true;
		public bool isFirstPlay;
		public bool isFirstCoinPoor = true;
		public bool isFirstUseCoin = true;
		public bool isFirstFireBooster = true;
		public bool isFirstBeamBooster = true;
		public bool isFirstBuyIAP = true;
		public bool isUnlockRainbowItem;
		public bool isUnlockLightningItem;
		public bool isOpendSpecialOffer;
		public bool isOpendHolidayPack;
		public bool isBuyHolidayPack;
		public bool isOpendReview;
		public string specialOfferImpressionTime = "NONE";
	}
}
