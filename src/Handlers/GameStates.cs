namespace Handlers {

	/// <summary>
	/// The game's states, as TransitionManager.JumpToState takes them; each has its own scene.
	/// </summary>
	public class GameStates {
		public const int Intro = 1;
		public const int Menu = 2;
		public const int Map = 3;
		public const int Game = 4;
		public const int EndlessMode = 5;
	}

}
