/// <summary>
/// Contract for playing the shared button-click and stage-slide sounds.
/// </summary>
public interface ICommonSoundPlayer
{
	void PlayButtonClickSound();

	void PlayStageSlideSound();
}
