/*
 * Runs the shop screen. It refreshes the gold text every frame, raises m_onShopOpen on enable,
 * sets pack price labels, and applies a purchase by pack number, where packs 5 and 6 reset or
 * unlock level progression.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class ShopMgr : MonoBehaviour , IEditorInitialized 
{
	public delegate void ShopOpened();
	public UnityEngine.UI.Text[] m_prices;
	public Text[] m_goldTexts;
	public Text m_goldText;
	public event ShopOpened m_onShopOpen;

	public void EditorInitialize()
	{
	}

	public void UpdateGoldText(int pack, string text)
	{
		// Pack numbers start at 1, so pack 1 writes m_prices[0].
		m_prices[pack-1].text = text;
	}
	
	public void GoldBought(int pack)
	{

		switch ( pack )
		{
			case 1:
			case 2:
			case 3:
			case 4:
				// Packs 1 to 4 add the matching m_shopPacks entry and save immediately.
				Singleton<SaveData>.Get().m_money += Singleton<ConfigData>.Get().m_shopPacks[pack-1];
				Singleton<SaveData>.Get().Save();
				break;
			case 5:
				// Pack 5 clears the money, the prizes and the progression of 32 levels, then
				// saves.
				Singleton<SaveData>.Get().m_money = 0;
				for ( int i = 0; i < 32; ++i )
				{
					Singleton<SaveData>.Get().m_PrizesDone[i] = 0;
					Singleton<SaveData>.Get().SetProgressionLevels( i, 0 );
				}
				Singleton<SaveData>.Get().Save();
				// Toggling the level menu off and on makes it run OnDisable and OnEnable, so it
				// redraws with the new progression.
				Singleton<ConfigData>.Get().m_scrLevelMenu.SetActive(false);
				Singleton<ConfigData>.Get().m_scrLevelMenu.SetActive(true);
				break;
			case 6: // All levels
				for ( int i = 0; i < 32; ++i )
				{
					// Sets progression to 1 for 32 levels; this branch does not call Save.
					Singleton<SaveData>.Get().SetProgressionLevels( i, 1 );
				}
				Singleton<ConfigData>.Get().m_scrLevelMenu.SetActive(false);
				Singleton<ConfigData>.Get().m_scrLevelMenu.SetActive(true);
				break;
		}
	}
	void OnEnable()
	{
		// The event is null when nothing has subscribed, so raising it without this check would
		// throw.
		if (m_onShopOpen != null)
			m_onShopOpen();
	}
	void Update()
	{
		m_goldText.text = "" + Singleton<SaveData>.Get().m_money;
	}
}
