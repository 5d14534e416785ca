/// <summary>
/// Three play states a game can be in: future_play, played or playing.
/// </summary>
public enum GameCompleteState
{
	future_play,
	played,
	playing
}
