/*
 * Drives a redo screen. On enable it clears the price cache, fills the progress bar and the gold
 * text, and disables both buttons. The ad button is shown only when an incentivized ad is
 * available and m_redos is 0. Update turns the buttons on after just over one second and looks up
 * the price in ConfigData's per-redo table, indexed by the current redo count.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class ReplayMgr : MonoBehaviour , IEditorInitialized 
{
	public GameObject m_adsButton;
	public Text m_price;
	public Text m_goldText;
	public Button m_button1;
	public Button m_button2;
	public Image m_progress;
	int m_iPrice = 0;
	float m_enabledTime;

	public void EditorInitialize()
	{
	}

	public void Awake()
	{
		// Calling OnEnable here sets up the fields before the first frame; Unity calls OnEnable
		// again after Awake, and that second run is harmless.
		OnEnable();
	}

	public void OnEnable()
	{
		// -1 never matches a table price, so the next Update always writes the price text.
		m_iPrice = -1;
		m_adsButton.SetActive(
		Singleton<AdsMgr>.Get().IsIncentivizedAvailable() && 
		Singleton<SaveData>.Get().m_redos == 0);
		m_progress.fillAmount = Singleton<ConfigData>.Get().m_sequencer.GetProgress();
		m_goldText.text = "" + Singleton<SaveData>.Get().m_money;
		m_enabledTime  = 0;

		m_button1.interactable = false;
		m_button2.interactable = false;
	}
	public void OnDisable()
	{
	}
	public void BuyRedoButton()
	{
		// If the player cannot afford the redo, the shop opens and no gold is taken. For example,
		// a price of 50 with 30 gold goes to the shop.
		if (m_iPrice > Singleton<SaveData>.Get().m_money )
		{
			Singleton<MenuFlowManager>.Get().GotoShop();			
		}
		else
		{			
			Singleton<SaveData>.Get().m_money -= m_iPrice;
			Singleton<MenuFlowManager>.Get().GotoIngameFromReplay();
			Singleton<Analytics>.Get().LogRedo(false,Singleton<SaveData>.Get().m_redos, Singleton<SaveData>.Get().m_selectedLevel);
		}
	}
	public void AdRedoButton()
	{
		Singleton<AdsMgr>.Get().AdEventOcurred(AdsMgr.e_adEvent.PLAY_VIDEO);
	}
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once the delay has passed, m_enabledTime is set to -1, which stops this timer until
		// OnEnable resets it to 0.
		if ( m_enabledTime >= 0 )
		{
			m_enabledTime += Time.deltaTime;
			if ( m_enabledTime > 1 )
			{
				m_button1.interactable = true;
				m_button2.interactable = true;
				m_enabledTime = -1;
			}
		}
		if ( m_iPrice != Singleton<ConfigData>.Get().m_pricePerRedo[Singleton<SaveData>.Get().m_redos])
		{
			m_iPrice = Singleton<ConfigData>.Get().m_pricePerRedo[Singleton<SaveData>.Get().m_redos];
			m_price.text = "" + m_iPrice;
		}
	}
}
