namespace Mimenia.SDK.Road
{
	/// <summary>
	/// The highway tool: the road tool of Path, laying highway tiles (node tag 1) under their own save key.
	/// </summary>
	public class TheRoad : Path
	{
		public const uint RoadTag = 1;

		public new static TheRoad Instance;

		protected override uint TileTag
		{
			get { return RoadTag; }
		}

		protected override string SaveKey
		{
			get { return "road"; }
		}

		protected override void Awake()
		{
			Instance = this;
			Subscribe();
		}
	}
}
