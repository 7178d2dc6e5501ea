/*
 * Registration form with account, password and confirm-password inputs, opened as a Singleton menu
 * from the prefab path in its attribute. Awake wires the OK and Back buttons and fills the labels
 * from GameDataDB strings. OnGUI appends clipboard text on Ctrl+V, and Update moves focus among
 * the three inputs on Tab. OK runs CheckInput, which validates the account as an email and then
 * requires the two password fields to match; Back closes this menu and reopens GUIAccountLogin.
 */
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/LoginAccountRegisterMenu")]
public class GUILoginAccountRegister : Singleton<GUILoginAccountRegister> 
{
	public GameObject	m_InputMaskCollider;
	
	public TextMesh m_TitleText;
	public TextMesh m_AccountText;
	public TextMesh m_PasswordText;
	public TextMesh m_CheckPasswordText;
	
	public tk2dUITextInput m_AccountInput;
	public tk2dUITextInput m_PasswordInput;
	public tk2dUITextInput m_PasswordCheckInput;
	
	public tk2dUIItem m_OKButton;
	public TextMesh  m_OKButtonText;
	public tk2dUIItem m_BackButton;
	public TextMesh  m_BackButtonText;
	
	
	protected virtual void Awake()
	{
		m_OKButton.OnClickUIItem += this.OnRegisterBtn_Click;
		m_BackButton.OnClickUIItem += this.OnBackBtn_Click;
		
		m_TitleText.text = GameDataDB.StrID(701);
		m_AccountText.text = GameDataDB.StrID(702);
		m_PasswordText.text = GameDataDB.StrID(703);
		m_CheckPasswordText.text = GameDataDB.StrID(704);
		m_OKButtonText.text = GameDataDB.StrID(175);
		m_BackButtonText.text = GameDataDB.StrID(176);
	}
	
#region Unity functions

	// Use this for initialization
	void Start () 
	{
		InitPos();
	}
	
	void OnGUI()
	{
		Event e = Event.current;
		
		// Only the focused input receives the paste, checked in the order account, password,
		// confirm, and the clipboard text is appended to the end of the current text rather than
		// inserted at a caret.
		if(m_AccountInput.IsFocus)
		{
			if(e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.V)
			{
		                //check what the user pastes
		                string pastedText = ClipboardHelper.clipBoard;
		                //set the inputs text to what the user pasted
		                m_AccountInput.Text = m_AccountInput.Text + pastedText;
		        }
		}
		else if(m_PasswordInput.IsFocus)
		{
			if(e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.V)
			{
		                //check what the user pastes
		                string pastedText = ClipboardHelper.clipBoard;
		                //set the inputs text to what the user pasted
		                m_PasswordInput.Text = m_PasswordInput.Text + pastedText;
		        }
		}
		else if(m_PasswordCheckInput.IsFocus)
		{
			if(e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.V)
			{
		                //check what the user pastes
		                string pastedText = ClipboardHelper.clipBoard;
		                //set the inputs text to what the user pasted
		                m_PasswordCheckInput.Text = m_PasswordCheckInput.Text + pastedText;
		        }
		}
	}
	
	void Update()
	{
		
		// Tab handling is suspended while a message box is showing, and also whenever no
		// GUIMessageBox instance exists yet.
		if(Singleton<GUIMessageBox>.instance == null || Singleton<GUIMessageBox>.instance.gameObject.activeInHierarchy == true)
		{
			return;
		}
		
		// Tab cycles from account to password to confirm and back to account; SetFocus(false)
		// clears the old field before the next one takes focus.
		if(m_AccountInput.IsFocus)
		{
			if(Input.GetKeyDown(KeyCode.Tab))
			{
				m_AccountInput.SetFocus(false);
				m_PasswordInput.SetFocus();
			}
		}
		else if(m_PasswordInput.IsFocus)
		{
			if(Input.GetKeyDown(KeyCode.Tab))
			{
				m_PasswordInput.SetFocus(false);
				m_PasswordCheckInput.SetFocus();
			}
		}
		else if(m_PasswordCheckInput.IsFocus)
		{
			if(Input.GetKeyDown(KeyCode.Tab))
			{
				m_PasswordCheckInput.SetFocus(false);
				m_AccountInput.SetFocus();
			}
		}
	}
	
#endregion

#region Menu stack functions

	public override void Open()
	{

		base.Open ();
	}

	public override void Close()
	{
	
		base.Close ();
	}
	
	public override void CloseEX()
	{
		base.CloseEX ();
	}
#endregion

#region Login functions

	/// <summary>
	/// Short-circuits, so a rejected account stops here and at most one error box appears per
	/// click.
	/// </summary>
	bool CheckInput()
	{
		if(!CheckInput_Account())
		{
			return false;
		}
		
		return CheckInput_Password();
	}
	
	bool CheckInput_Account()
	{
		string strWord = m_AccountInput.Text;
		
		// An empty account fails silently, with no message box.
		if(strWord.Length == 0)
		{
			return false;
		}
		
		// Rejects anything the email pattern refuses or anything longer than 250 characters;
		// exactly 250 passes.
		if(IsValidEmail(strWord) == false || strWord.Length > 250)
		{
			Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID(705), GameDataDB.StrID(1701), ENUM_MessageBoxType.OK);								
			return false;
		}

		return true;
	}
	
	static bool IsValidEmail(string strIn)
	{
    		// Accepts a quoted local part, or one that starts and ends with a letter or digit and
    		// has no two dots in a row. The domain must be a bracketed four-number address or
    		// dotted labels ending in a 2 to 6 letter suffix.
    		return System.Text.RegularExpressions.Regex.IsMatch(strIn,
		"^(?(\")(\".+?\"@)|(([0-9a-zA-Z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-zA-Z])@))" +
		@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
	}

	bool CheckInput_Password()
	{
		string strWord_1 = m_PasswordInput.Text;
		string strWord_2 = m_PasswordCheckInput.Text;
		
		

		// An empty password field fails silently; only a mismatch between the two fields shows a
		// message box.
		if(strWord_1.Length == 0 || strWord_2.Length == 0)
		{
			return false;
		}
		
		if(strWord_1 != strWord_2)
		{
			Singleton<GUIMessageBox>.instance.Show( GameDataDB.StrID(706), GameDataDB.StrID(1701), ENUM_MessageBoxType.OK);								
			return false;
		}
		
		
		return true;
	}
#endregion

#region UI callback functions

	void OnRegisterBtn_Click(tk2dUIItem uiItem)
	{
		CheckInput();
	}
	
	void OnBackBtn_Click(tk2dUIItem uiItem)
	{
		Close();
		GUIAccountLogin.instance.OpenEX();	
	}
#endregion
}
