/*
 * Shows the same lives count and countdown as the button version, without input handling. The
 * first text update comes from the first Update rather than from Start.
 */
using UnityEngine;

public class LivesContainerShop : MonoBehaviour
{

	public GameObject LifePrefab;

	private TextMesh livesText;
	private TextMesh timerText;
	

	void Start()
	{
		livesText = gameObject.transform.FindChild("Circle/LivesText").GetComponent<TextMesh>();
		if(gameObject.transform.FindChild("TimerContainer/Timer") != null)
		{
			timerText = gameObject.transform.FindChild("TimerContainer/Timer").GetComponent<TextMesh>();
		}
		else
		{
			timerText = null;
		}
	}

	private void Update() 
	{
		int _Lives = UserData.Instance.GetLives();
		livesText.text = "" + _Lives;
		
		if(timerText != null)
		{
			if(_Lives < GlobalVars.maxLives)
			{
				this.gameObject.transform.FindChild("TimerContainer").gameObject.SetActive(true);

				//compute remaining time
				int _TimeLeft = GlobalVars.liveReplenishTimeSeconds - UserData.Instance.GetElapsedLifesSeconds();
				// Clamped at zero, then split into minutes and seconds, each padded to two digits,
				// so 65 s left shows "01:05". Minutes of 100 or more print all their digits.
				if (_TimeLeft < 0)
				{
					_TimeLeft = 0;
				}
				int _TimeLeftMinutes = _TimeLeft / 60;
				_TimeLeft = _TimeLeft % 60;

				//format time
				string _FormattedTime = string.Empty;

				if(_TimeLeftMinutes < 10)
				{
					_FormattedTime += "0";	
				}
				
				_FormattedTime += _TimeLeftMinutes + ":";
				
				if(_TimeLeft < 10)
				{
					_FormattedTime += "0";	
				}
				
				_FormattedTime += _TimeLeft;

				//set time
				timerText.text = _FormattedTime;
			}
			else 
			{
				this.gameObject.transform.FindChild("TimerContainer").gameObject.SetActive(false);
			}
		}
	}
}
