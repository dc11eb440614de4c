/*
 * Runs a block-stacking game in which a block swings above the tower, a click drops it under
 * physics, and the camera pivot rises with the tower. InitGame resets the score, may switch among
 * three color themes, dispatches "destroyBlocks", and spawns a fixed base block and the first
 * swinging block. Update spawns each next block a second after a drop. It ends the game when
 * either of the two latest drops leaves the view, and after that a click restarts.
 */
using UnityEngine;

using RUI;
using RUI.DirectorFramework;
using System;

public class Game : MonoBehaviour {
	public float SwingSpeed = 2f;
	public float SwingAmplitude = 2f;

	public GameObject BlockPrefab;
	public GameObject GameOverText;

	public TextMesh ScoreText;
	public TextMesh HiScoreText;
	public Transform Pivot;

	public AudioSource Music;
	public GameObject UICamera;

	public GameObject SoundIcon;

	GameObject MovingBlock;
	GameObject LastBlock;
	GameObject PreLastBlock;

	/// <summary>
	/// Time.time of the latest drop; Update waits one second after it before spawning the next
	/// block.
	/// </summary>
	float _releaseTime;
	/// <summary>
	/// Target y for the camera pivot, raised to the last dropped block's height and reset to 1.
	/// </summary>
	float _cameraHeight;

	bool _gameOver;
	Vector3 campos;
	private int _score;
	private int _hiscore;
	private float interval = 45f;
	public int Score {
		get { return _score; }
		set {
			_score = value;
			ScoreText.text = "Score: " + _score.ToString();
		}
	}
	public int HiScore {
		get { return _hiscore; }
		set {
			_hiscore = value;
			HiScoreText.text = "HiScore: " + _hiscore.ToString();

		}
	}

	private int colorMode = 0;

	public GameObject DefaultBlock;
	public GameObject NightBlock;
	public GameObject ColorfulBlock;

	public GameObject DefaultCity;
	public GameObject NightCity;
	public GameObject ColorfulCity;

	public Material DefaultMaterial;
	public Material NightMaterial;
	public Material ColorfulMaterial;

	public Color FogColorDefault;
	public Color FogColorNight;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		InitGame();
        Debug.Log("start");
	}

	void InitGame()
	{
		HiScore = PlayerPrefs.GetInt("hiscore", 0);
		Score = 0;

		EventDispatcher.Instance.Dispatch("destroyBlocks");

		int lastColorMode = colorMode;
		// Integer Range excludes the max, giving 0, 1 or 2; cities and skybox are only swapped
		// when the theme differs from the previous round.
		colorMode = UnityEngine.Random.Range(0, 3);
        if (lastColorMode != colorMode)
        {
            switch (lastColorMode)
            {
                case 0:
                    DefaultCity.SetActive(false);
                    break;
                case 1:
                    NightCity.SetActive(false);
                    break;
                case 2:
                    ColorfulCity.SetActive(false);
                    break;
            }
            switch (colorMode)
            {
                case 0:
                    DefaultCity.SetActive(true);
                    RenderSettings.skybox = DefaultMaterial;
                    RenderSettings.fogColor = FogColorDefault;
                    break;
                case 1:
                    NightCity.SetActive(true);
                    RenderSettings.skybox = NightMaterial;
                    RenderSettings.fogColor = FogColorNight;
                    break;
                case 2:
                    ColorfulCity.SetActive(true);
                    RenderSettings.skybox = ColorfulMaterial;
                    RenderSettings.fogColor = FogColorNight;
                    break;
            }
        }

		GameOverText.SetActive(false);

		_gameOver = false;
		_cameraHeight = 1f;
		MovingBlock = null;
		LastBlock = PreLastBlock = null; 
		// Base block is kinematic and never assigned to LastBlock, so it never triggers game over.
		InstantiateInitialBlock();
		InstantiateMovingBlock();

		UICamera.SetActive(false);
		GoogleAnalytics.instance.LogScreen("game");
	}

	float sinceLastAdShow = 0f;

	int quitCount = 0;

	bool startAd = false;

	// Update is called once per frame
	void Update () {
		sinceLastAdShow += Time.deltaTime;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (_gameOver)
		{
			if (Input.GetMouseButtonDown(0))
			{

				// Mouse coordinates start at the bottom-left, so this is the lower-left 35% by 20%
				// area, treated as the sound toggle.
				if (Input.mousePosition.x < Screen.width * 0.35f && Input.mousePosition.y < Screen.height * 0.2f)
				{
					// Flips volume between 0 and 1; the icon shows only above 0.5.
					Music.volume = 1 - Music.volume;
					SoundIcon.SetActive(Music.volume > 0.5f);
				}
				else
				{
					if (campos.y < 1.5)
					{
						InitGame();
					}
				}

			}

			campos = Pivot.position;
			// Step scales with current height, so at y 20 the camera falls 20 units per second.
			campos.y = Mathf.MoveTowards(campos.y, _cameraHeight, campos.y * Time.deltaTime);
			Pivot.position = campos;

			return;
		}

		if (MovingBlock != null)
		{
			Vector3 pos = MovingBlock.transform.position;
			pos.x = Mathf.Sin(Time.time * SwingSpeed) * SwingAmplitude;
			pos.y = Pivot.position.y + 3;
			MovingBlock.transform.position = pos;

			if (Input.GetMouseButtonDown(0))
			{
				ReleaseBlock();
			}
		} 
		else
		{
			if (Time.time - _releaseTime > 1f)
			{
				InstantiateMovingBlock();
			}
		}



		if (LastBlock != null)
		{
			var viewport = Camera.main.WorldToViewportPoint(LastBlock.transform.position);
			// Leaving the viewport on any side or dropping below y 1 counts as the block falling
			// off the tower.
			if (viewport.x > 1f || viewport.y > 1f || viewport.x < 0 || viewport.y < 0.0f || LastBlock.transform.position.y < 1)
			{
				GameOver();
			}
		}

		if (PreLastBlock != null)
		{
			var viewport = Camera.main.WorldToViewportPoint(PreLastBlock.transform.position);
			if (viewport.x > 1f || viewport.y > 1f || viewport.x < 0 || viewport.y < 0.0f || PreLastBlock.transform.position.y < 1)
			{
				GameOver();
			}
		}

		campos = Pivot.position;
		campos.y = Mathf.MoveTowards(campos.y, _cameraHeight, Time.deltaTime);
		Pivot.position = campos;
	}

	void InstantiateInitialBlock()
	{
		GameObject block = BlockPrefab;

		if (colorMode == 1) block = NightBlock;
		if (colorMode == 2) block = ColorfulBlock;

		GameObject instance = Instantiate(block, new Vector2(0, 1.15f), Quaternion.identity);
		instance.GetComponent<Rigidbody>().isKinematic = true;
	}

	void InstantiateMovingBlock()
	{
		if (LastBlock != null)
		{
			var y = LastBlock.transform.position.y;
			// Height only ratchets upward, so the camera does not drop while a block tumbles
			// lower.
			if (y > _cameraHeight) _cameraHeight = y;
		}

		GameObject block = BlockPrefab;

		if (colorMode == 1) block = NightBlock;
		if (colorMode == 2) block = ColorfulBlock;

		// Spawned one unit above its swing height; Update snaps it to pivot + 3 on the next frame.
		MovingBlock = Instantiate(block, new Vector2(Mathf.Sin(Time.time * SwingSpeed) * SwingAmplitude, 4 + Pivot.position.y), Quaternion.identity);
		MovingBlock.GetComponent<Rigidbody>().isKinematic = true;

		EventDispatcher.Instance.Dispatch("newBlock", EventArgs.Empty);
	}

	void ReleaseBlock()
	{
		_releaseTime = Time.time;

		MovingBlock.GetComponent<Rigidbody>().isKinematic = false;

		// Shifts the two tracked blocks so Update checks only the newest two drops for game over.
		PreLastBlock = LastBlock;
		LastBlock = MovingBlock;
		MovingBlock = null;

		Score += 1;
		// Score rises by one per drop, so once it passes HiScore, adding one makes them equal and
		// the record is saved.
		if (Score > HiScore) { 
			HiScore += 1;
			PlayerPrefs.SetInt("hiscore", HiScore);
		}
	}

	Color RandomColor(int seed, float minColor, float maxColor)
	{
		// Reseeds Unity's shared generator, which also affects later Random calls such as the
		// theme choice.
		UnityEngine.Random.seed = seed;
		var dominant = UnityEngine.Random.Range(0, 3);
		// Picks one of the other two channels, e.g. dominant 2 with offset 1 gives (2+1+1)%3 = 1,
		// leaving channel 0 random.
		var medium = (dominant + 1 + UnityEngine.Random.Range(0, 2)) % 3;
		var cs = new float[3];
		for (int i = 0; i < 3; ++i)
		{
			if (i == dominant)
			{
				cs[i] = maxColor;
			}
			else if (i == medium)
			{
				cs[i] = minColor;
			}
			else
			{
				cs[i] = UnityEngine.Random.Range(minColor, maxColor);
			}
		}
		return new Color(cs[0], cs[1], cs[2]);
	}

	void GameOver()
	{
		// Resetting the target lets the camera descend back to the start, which gates the restart
		// click.
		_cameraHeight = 1f;
		_gameOver = true;
		GameOverText.SetActive(true);
		EventDispatcher.Instance.Dispatch("gameOver", EventArgs.Empty);
		UICamera.SetActive(true);
		GoogleAnalytics.instance.LogScreen("gameover");
	}
}
