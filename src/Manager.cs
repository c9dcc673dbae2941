using UnityEngine;
using System.Collections;

/// <summary>
/// The game: the field, the next piece, line clears, the score and game over. The field has walls at
/// column 0 and fieldW-1 and a floor at row 0, so ten columns are played.
/// </summary>
[System.Serializable]
public class Manager : MonoBehaviour
{
	public static byte[] field;
	public static int fieldW = 12;
	public static int fieldH = 22;
	public static float fallSpeed;
	public static float moveDelay;
	public static bool isClassic;
	public static int currentBlock;
	public static int score;
	public static int piecesPlaced;
	public static bool paused;
	public static bool falling;

	public GameObject[] classicBlocks;
	public GameObject[] blocks;
	public GameObject lineDestroyer;
	public GameObject[] lineBlock;
	public AudioClip stack;
	public AudioSource music;
	public GUISettingss settings;
	private bool gameOver;

	public void Start ()
	{
		field = new byte[fieldW * fieldH];
		for (int i = 0; i < field.Length; i++)
			if (i < fieldW || i % fieldW == 0 || i % fieldW == fieldW - 1)
				field[i] = 1;
		score = 0;
		piecesPlaced = 0;
		paused = false;
		falling = false;
		gameOver = false;
		isClassic = GUISettingss.classicGame;
		fallSpeed = GUISettingss.selectionLevel;
		moveDelay = 0.1f;
		// The touch areas in screen pixels from the bottom left: the left and right thirds, and the
		// middle third split into rotate above and down below.
		Block.leftRect = new Rect(0, 0, Screen.width / 3, Screen.height);
		Block.rightRect = new Rect(Screen.width * 2 / 3, 0, Screen.width / 3, Screen.height);
		Block.rotRect = new Rect(Screen.width / 3, Screen.height / 2, Screen.width / 3, Screen.height / 2);
		Block.downRect = new Rect(Screen.width / 3, 0, Screen.width / 3, Screen.height / 2);
		music.Play();
		NewPiece(1);
	}

	public void Update ()
	{
		if (gameOver && (Input.GetButtonDown("Drop") || Input.GetKeyDown(KeyCode.Space)))
			Application.LoadLevel("Game");
		// Escape pauses and shows the settings screen, and closes it again, saving what it edits
		// under the keys that the intro loads.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			paused = !paused;
			settings.enabled = paused;
			if (!paused)
				SaveOptions();
		}
		music.volume = GUISettingss.volumeBG;
	}

	void SaveOptions ()
	{
		PlayerPrefs.SetFloat("VolumeFX", GUISettingss.volumeFX);
		PlayerPrefs.SetFloat("VolumeBG", GUISettingss.volumeBG);
		PlayerPrefs.SetInt("Level", GUISettingss.selectionLevel);
		PlayerPrefs.SetInt("ShowInstructions", GUISettingss.showInstructions ? 1 : 0);
		PlayerPrefs.SetInt("ShowControls", GUISettingss.showControls ? 1 : 0);
		PlayerPrefs.SetInt("RelaxMode", GUISettingss.relaxMode ? 1 : 0);
		PlayerPrefs.SetInt("CounterRotation", GUISettingss.counterRotation ? 1 : 0);
		PlayerPrefs.SetInt("ClassicGame", GUISettingss.classicGame ? 1 : 0);
		PlayerPrefs.SetInt("SlideControl", GUISettingss.slideControl ? 1 : 0);
		PlayerPrefs.SetInt("Language", GUISettingss.defaultLanguage);
	}

	public void NewPiece (int row)
	{
		StartCoroutine(ClearLines(row));
	}

	/// <summary>
	/// Clears the full rows among row..row+3 from the top down, one a frame, because each
	/// LineDestroyer takes lineBlock in its Start. Then the next piece comes.
	/// </summary>
	IEnumerator ClearLines (int row)
	{
		for (int r = Mathf.Min(row + 3, fieldH - 2); r >= Mathf.Max(row, 1); r--)
		{
			if (!IsFull(r)) continue;
			// A cube lies one above its field row. The cubes handed on lose their tag, so a later
			// search skips them, and the cubes of the falling piece have a parent.
			lineBlock = new GameObject[10];
			int n = 0;
			foreach (GameObject cube in GameObject.FindGameObjectsWithTag("Cube"))
				if (cube.transform.parent == null && Mathf.RoundToInt(cube.transform.position.y) == r + 1 && n < 10)
				{
					cube.tag = "Untagged";
					lineBlock[n++] = cube;
				}
			Instantiate(lineDestroyer);
			for (int i = r * fieldW; i < (fieldH - 1) * fieldW; i++)
				field[i] = field[i + fieldW];
			foreach (GameObject cube in GameObject.FindGameObjectsWithTag("Cube"))
				if (cube.transform.parent == null && cube.transform.position.y > r + 1)
					cube.transform.Translate(Vector3.up * -1);
			if (!GUISettingss.relaxMode)
				score += 100;
			yield return null;
		}

		GameObject[] set = isClassic ? classicBlocks : blocks;
		currentBlock = Random.Range(0, set.Length);
		Instantiate(set[currentBlock], new Vector3(fieldW / 2, 0, 0), Quaternion.identity);
	}

	bool IsFull (int row)
	{
		for (int column = 1; column < fieldW - 1; column++)
			if (field[column + row * fieldW] == 0)
				return false;
		return true;
	}

	/// <summary>
	/// Block starts this on itself and then destroys itself, so the work is done before the first
	/// yield.
	/// </summary>
	public IEnumerator GameOver ()
	{
		gameOver = true;
		yield break;
	}

	public void PlayStackSound ()
	{
		GetComponent<AudioSource>().clip = stack;
		GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
		GetComponent<AudioSource>().Play();
	}

	public void OnGUI ()
	{
		GUI.Label(new Rect(20, 20, 300, 40), LanguageManager.GetText("Score") + " " + score);
		if (gameOver)
			GUI.Label(new Rect(Screen.width / 2 - 150, Screen.height / 2 - 20, 300, 40), LanguageManager.GetText("Game Over"));
	}
}
