/*
 * Persistent singleton that runs the play loop. lifeTime is a countdown shown on a slider: served
 * customers add their score to it, and reaching zero ends the game. Each frame Update advances the
 * timers, spawns customers at an interval while under a concurrent limit, and at each stage
 * interval raises difficulty. Init must run once the Main scene is loaded, either from Start when
 * Main is the first scene or from the sceneLoaded callback after StartGame. It copies tuning from
 * GameDataLoader and finds the spawner and slider.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class GameManager : MonoBehaviour
{
	public GameDataLoader dataLoader;
	/// <summary>
	/// Remaining play time. It is also the slider's value and goes up with each served customer's
	/// score.
	/// </summary>
	[SerializeField] private float lifeTime;
	[SerializeField] private float spawnTimer;
	Slider timeSlider;

	[Header("Customer")]
	public List<Sprite> customerSprites;
	CustomerSpawner customerSpawner;
	[SerializeField] private float customerWaitMinTimePerBubble;
	[SerializeField] private float customerWaitMaxTimePerBubble;
	[SerializeField] private float customerWaitTimeLimitPerBubble;
	[SerializeField] private float customerSpawnIntervalTime;
	[SerializeField] private int customerRequestBubbleMaxCount;
	[SerializeField] private List<int> customerCompleteScore;
	/// <summary>
	/// Maximum number of customers present at once. It starts at the configured start number and
	/// StageUp raises it by one, up to the spawner's maximum.
	/// </summary>
	[SerializeField] private int customerLimitNumber;
	
	public float deathCount;

	private float badCustomerRate;
	
	[Header("Bubble")]
	public int bubbleRequestMinCount;
	public int bubbleRequestMaxCount;
	
	[Header("Stage'")]
	[SerializeField] private float stageIntervalTime;
	[SerializeField] float stageTimer;
	[SerializeField] private int stageLevelUpRequestCountIncrease;
	[SerializeField] private float stageLevelUpCustomerTimeDecreaseInterval;
    public float elapsedTime { get; private set; }

    public static GameManager Instance { get; private set; }
	public bool IsGamePlaying { get; private set; } = false;
	/// <summary>
	/// Fixed camera x positions. Init moves the camera to rightCamX.
	/// </summary>
	public float leftCamX => 3f;
	public float rightCamX => 15.57f;

	private TextMeshProUGUI scoreText;
	private Tween scoreTextTween;
	/// <summary>
	/// The first instance survives scene loads, and any later instance destroys its own GameObject.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		// Start runs only once for the persistent object, so later entries into Main go through
		// StartGame instead.
		if (SceneManager.GetActiveScene().name == "Main") 
		{
			Init();
		}
	}

	private void Init()
	{
		Camera.main.transform.position = new Vector3(rightCamX, 0, -10);
		SetGameData();
		
		customerSpawner = FindAnyObjectByType<CustomerSpawner>();
		// The first Slider found becomes the time bar. scoreText is searched among its children,
		// including inactive ones, because the popup starts hidden.
		timeSlider = FindAnyObjectByType<Slider>();
		if (timeSlider)
		{
			timeSlider.maxValue = lifeTime;
			timeSlider.value = lifeTime;
			scoreText = timeSlider.GetComponentInChildren<TextMeshProUGUI>(true);
		}

		elapsedTime = 0;
		spawnTimer = 0;
		stageTimer = 0;
		IsGamePlaying = true;
		AudioManager.Inst.PlayBGM("GameBGM");
	}
	void SetGameData()
	{
		lifeTime = dataLoader.gameData.GetTotalLifeTime();
		bubbleRequestMinCount = dataLoader.gameData.GetCustomerRequestBubbleMinCount();
		// The request max begins at min + 1, so early customers ask for min or min + 1 bubbles.
		bubbleRequestMaxCount = bubbleRequestMinCount + 1;
		customerWaitMinTimePerBubble = dataLoader.gameData.GetcustomerWaitMinTimePerBubble();
		customerWaitMaxTimePerBubble = dataLoader.gameData.GetcustomerWaitMaxTimePerBubble();
		customerSpawnIntervalTime = dataLoader.gameData.GetCustomerSpawnIntervalTime();
		
		customerCompleteScore = dataLoader.gameData.GetCustomerScore();
		customerLimitNumber = dataLoader.gameData.GetStartCustomerNumber();
		stageIntervalTime = dataLoader.gameData.GetStageLevelUpTimeInterval();
		badCustomerRate = dataLoader.gameData.GetbadCustomerRate();
		customerRequestBubbleMaxCount = dataLoader.gameData.GetCustomerRequestBubbleMaxCount();
		stageLevelUpRequestCountIncrease = dataLoader.gameData.GetStageLevelUpRequestCountIncrease();
		stageLevelUpCustomerTimeDecreaseInterval = dataLoader.gameData.GetStageLevelUpCustomerTimeDecreaseInterval();
		customerWaitTimeLimitPerBubble = dataLoader.gameData.GetcustomerWaitTimeLimitPerBubble();
	}

	private void Update()
	{
		if (!IsGamePlaying) return;
		
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Inactive objects are included because the pause UI is hidden while playing. If the
            // UI is showing, it is hidden and timeScale returns to 1, and otherwise it is shown
            // with timeScale 0.
            var pauseUI = FindFirstObjectByType<PauseUI>(FindObjectsInactive.Include);
            if (pauseUI && !pauseUI.IsOptionUIOn())
			{
				// pause
				AudioManager.Inst.PlaySFX("Button");
                
                bool isActive = pauseUI.isActiveAndEnabled;
                pauseUI.gameObject.SetActive(!isActive);
                Time.timeScale = isActive ? 1f : 0f;
            }
        }
		
		// deltaTime is 0 while timeScale is 0, so every timer freezes during pause.
		float delta = Time.deltaTime;
		elapsedTime += delta;
		lifeTime -= delta;
		spawnTimer += delta;
		stageTimer += delta;

		UpdatetimeSlider();

		// spawnTimer keeps growing while the limit is full, so a customer spawns on the first
		// frame a slot frees up.
		if (customerSpawner && customerLimitNumber > customerSpawner.GetCustomerNum())
		{
			if (spawnTimer >= customerSpawnIntervalTime)
			{
				SpawnCustomer();
				spawnTimer = 0;
			}
		}

		if (stageTimer >= stageIntervalTime)
		{
			StageUp();
			stageTimer = 0;
		}

		if (lifeTime <= 0)
		{
			GameOver();
		}
    }

    void StageUp()
	{
		// Each stage adds at most one concurrent customer slot.
		if (customerLimitNumber < customerSpawner.GetMaxEnableSpawnCount())
		{
			customerLimitNumber++;
		}

		// Trace with min 1, max 2, cap 5 and increase 1: (2,3), (3,4), (4,5), then max stops, then
		// min reaches 5.
		if (bubbleRequestMaxCount < customerRequestBubbleMaxCount)
		{
			bubbleRequestMaxCount += stageLevelUpRequestCountIncrease;
		}

		if (bubbleRequestMinCount < customerRequestBubbleMaxCount)
		{
			bubbleRequestMinCount += stageLevelUpRequestCountIncrease;
		}

		// With min 3, decrease 0.5 and limit 2, the min goes to 2.5 and the next stage clamps both
		// min and max to 2.
		if (customerWaitMinTimePerBubble - stageLevelUpCustomerTimeDecreaseInterval > customerWaitTimeLimitPerBubble)
		{
			customerWaitMinTimePerBubble -= stageLevelUpCustomerTimeDecreaseInterval;
			customerWaitMaxTimePerBubble -= stageLevelUpCustomerTimeDecreaseInterval;
		}
		else 
		{
			customerWaitMinTimePerBubble = customerWaitTimeLimitPerBubble;
			customerWaitMaxTimePerBubble = customerWaitTimeLimitPerBubble;
		}

	}

	void UpdatetimeSlider()
	{
		if (timeSlider)
		{
			timeSlider.value = lifeTime;
		}
	}

	private void ShowScoreText(int score)
	{
		if (!timeSlider || !scoreText) return;
		
		// Cancelling the pending hide gives each new score a full two seconds on screen.
		if (scoreTextTween != null && scoreTextTween.IsActive())
		{
			scoreTextTween.Kill();
			scoreTextTween = null;
		}

		float h = timeSlider.GetComponent<RectTransform>().rect.height;
		// Places the text at the top of the fill, measured from the rect's center. For example, h
		// 400, value 30 and max 60 give y 0.
		float targetY = (h * timeSlider.value / timeSlider.maxValue) - (h * 0.5f);
		
		scoreText.text = "+" + score;
		Vector3 pos = scoreText.transform.localPosition;
		pos.y = targetY;
		scoreText.transform.localPosition = pos;
		scoreText.gameObject.SetActive(true);
		
		scoreTextTween = DOVirtual.DelayedCall(2f, () =>
		{
			scoreText.gameObject.SetActive(false);
		});
	}

	void SpawnCustomer()
	{
		int customerSpriteIndex = Random.Range(0, customerSprites.Count);
		Customer customer = customerSpawner.SpawnCustomer(customerSprites[customerSpriteIndex]);
		if (customer)
        {
            // The +1 makes the max inclusive, so min 2 and max 3 yield 2 or 3.
            int requestBubbleCount = Random.Range(bubbleRequestMinCount, bubbleRequestMaxCount + 1);

            bool isBad = IsBadCustomer();
            customer.isBad = isBad;

            if (isBad)
            {
                // Bad customers always ask for exactly one bubble.
                requestBubbleCount = 1;
            }

            // The wait scales with bubble count. A per-bubble range of 3 to 4 with two bubbles
            // gives 6 to 8 seconds.
            float WaitTimeLimit = Random.Range(customerWaitMinTimePerBubble * requestBubbleCount, customerWaitMaxTimePerBubble * requestBubbleCount);
        
            customer.SetRequest(requestBubbleCount, WaitTimeLimit, customerCompleteScore);
            customer.PlayRandomSfx();
        }
    }

    public void SuccessServeBubble(Customer customer)
	{
		Debug.Log(customer.score);
		lifeTime += customer.score;
		ShowScoreText(customer.score);
	}

	/// <summary>
	/// Adds time like a serve does, but shows no popup.
	/// </summary>
	public void AddScore(int score)
	{
		lifeTime += score;
	}

	public void FailServeBubble(Customer customer)
	{
	}

    public void StopGame()
    {
        IsGamePlaying = false;
    }

    void GameOver()
	{
		IsGamePlaying = false;
		AudioManager.Inst.PlaySFX("GameOver");
		SceneManager.LoadScene("GameOver");
	}

	public void StartGame()
	{
		// LoadScene finishes later in the frame, so subscribing after the call still catches the
		// event. The handler unsubscribes itself, so Init runs once per StartGame.
		SceneManager.LoadScene("Main");
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		Init();
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// For example, a rate of 20 accepts draws 0 through 19, which is 20 of the 100 outcomes.
	/// </summary>
	private bool IsBadCustomer()
	{
		// Treats badCustomerRate as a percentage: 0 to 99 gives 100 outcomes.
		if (Random.Range(0, 100) < badCustomerRate)
		{
			return true; 
		}
		return false;
	}

}
