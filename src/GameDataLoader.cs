/*
 * Loads game tuning values from GameDatas.json in StreamingAssets into a GameData object on Start.
 * GameManager then copies them through the getters. If the file is absent, only a log line is
 * written and gameData keeps whatever it held before.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The fields are private but marked SerializeField, so JsonUtility fills them by matching JSON
/// keys to the exact field names. A key spelled differently leaves its field at zero or null.
/// </summary>
[System.Serializable]
public class GameData
{
	[SerializeField] private float totalLifeTime;
	
	[SerializeField] private int startCustomerNumber;
	[SerializeField] private int finalCustomerNumber;

	[SerializeField] private float customerWaitMinTimePerBubble;
	[SerializeField] private float customerWaitMaxTimePerBubble;
	[SerializeField] private float customerWaitTimeLimitPerBubble;

	[SerializeField] private int customerRequestBubbleMinCount;
	[SerializeField] private int customerRequestBubbleMaxCount;

	[SerializeField] private float customerSpawnTimeInterval;

	[SerializeField] private float stageLevelUpTimeInterval;
	[SerializeField] private int stageLevelUpRequestCountIncrease;
	[SerializeField] private float stageLevelUpCustomerTimeDecreaseInterval;

	[SerializeField] private float spawnRateBubbleToStone;
	/// <summary>
	/// GameManager compares this with Random.Range(0, 100), so it acts as a percentage: 25 gives
	/// about one bad customer in four.
	/// </summary>
	[SerializeField] private float badCustomerRate;

	/// <summary>
	/// Passed unchanged to Customer.SetRequest for every spawned customer.
	/// </summary>
	[SerializeField] private List<int> customerScore;
	public float GetTotalLifeTime(){return totalLifeTime;}
	public List<int> GetCustomerScore(){return customerScore;}
	public int GetStartCustomerNumber() {return startCustomerNumber;}
	public int GetFinalCustomerNumber(){return finalCustomerNumber;}
	public float GetcustomerWaitMinTimePerBubble(){return customerWaitMinTimePerBubble;}
	public float GetcustomerWaitMaxTimePerBubble(){return customerWaitMaxTimePerBubble;}
	public int GetCustomerRequestBubbleMinCount(){return customerRequestBubbleMinCount;}
	public int GetCustomerRequestBubbleMaxCount(){return customerRequestBubbleMaxCount;}
	public float GetStageLevelUpTimeInterval(){return stageLevelUpTimeInterval;}
	public int GetStageLevelUpRequestCountIncrease(){return stageLevelUpRequestCountIncrease;}
	public float GetStageLevelUpCustomerTimeDecreaseInterval(){return stageLevelUpCustomerTimeDecreaseInterval;}
	public float GetCustomerSpawnIntervalTime() {return customerSpawnTimeInterval;}
	public float GetspawnRateBubbleToStone() {return spawnRateBubbleToStone;}
	public float GetbadCustomerRate() {return badCustomerRate;}
	public float GetcustomerWaitTimeLimitPerBubble() {return customerWaitTimeLimitPerBubble;}
}

public class GameDataLoader : MonoBehaviour
{
	public GameData gameData;
	private void Start() {
		LoadGameData();
	}
	
	public void LoadGameData()
	{
		string path = Path.Combine(Application.streamingAssetsPath, "GameDatas.json");

		if (File.Exists(path)){
			string data = File.ReadAllText(path);
			// FromJson builds a new object that replaces any inspector-set values. Fields missing
			// from the JSON end up at their defaults.
			gameData = JsonUtility.FromJson<GameData>(data);
			Debug.Log("게임 데이터 로드 완료");
		}
		else{
			// gameData is left untouched here, so callers read whatever it held before.
			Debug.Log("게임 데이터를 찾을 수 없습니다: " + path);
		}
	}
}
