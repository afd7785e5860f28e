using UnityEngine;

/// <summary>
/// The run's shared state, read by the revive, game-over and score scripts in every mode. The play
/// scene's object hands its block sprites on to the statics when it wakes, and a new run starts there.
/// </summary>
public class LoadDataClassic : MonoBehaviour {

	public static int ClassicScore;
	// A gem revive costs 5 gems times this.
	public static int riviveTimes = 1;
	// One counter per board row (checkX) and per column (checkY).
	public static int[] checkX = new int[10];
	public static int[] checkY = new int[10];

	public static Sprite element_default;
	public static Sprite[] listSpritePublic;

	public Sprite elementDefault;
	public Sprite[] listSprite;

	void Awake () {
		ClassicScore = 0;
		riviveTimes = 1;
		checkX = new int[10];
		checkY = new int[10];
		element_default = elementDefault;
		listSpritePublic = listSprite;
	}
}
