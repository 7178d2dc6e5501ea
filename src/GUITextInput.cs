using System;
using UnityEngine;

/// <summary>
/// A one-line text field of the windows (account, password, guild name, chat, search): a click on
/// its button gives it the keyboard focus, typed characters go into Text up to
/// maxCharacterLength, and while the field is empty and not focused emptyDisplayLabel shows
/// emptyDisplayText instead. Only one field holds the focus at a time.
/// </summary>
public class GUITextInput : MonoBehaviour
{
    public tk2dUIItem selectionBtn;
    public TextMesh inputLabel;
    public TextMesh emptyDisplayLabel;
    public int maxCharacterLength = 30;
    public bool isPasswordField = false;
    public char passwordChar = '*';

    /// <summary>
    /// Raised after the player's typing changed the text.
    /// </summary>
    public Action<GUITextInput> OnTextChange;

    static GUITextInput s_FocusedInput;

    string m_Text = "";
    string m_EmptyDisplayText = "";
    bool m_IsFocus = false;

    public bool IsFocus { get { return m_IsFocus; } }

    public string Text
    {
        get { return m_Text; }
        set
        {
            m_Text = value ?? "";
            if (m_Text.Length > maxCharacterLength)
                m_Text = m_Text.Substring(0, maxCharacterLength);
            UpdateDisplay();
        }
    }

    public string emptyDisplayText
    {
        get { return m_EmptyDisplayText; }
        set
        {
            m_EmptyDisplayText = value ?? "";
            UpdateDisplay();
        }
    }

    void Awake()
    {
        if (selectionBtn == null)
            selectionBtn = GetComponent<tk2dUIItem>();
    }

    void OnEnable()
    {
        if (selectionBtn != null)
            selectionBtn.OnClickUIItem += OnSelectionButtonClick;
        UpdateDisplay();
    }

    void OnDisable()
    {
        if (selectionBtn != null)
            selectionBtn.OnClickUIItem -= OnSelectionButtonClick;
        SetFocus(false);
    }

    void OnSelectionButtonClick(tk2dUIItem uiItem)
    {
        SetFocus();
    }

    public void SetFocus(bool focus = true)
    {
        if (focus && s_FocusedInput != null && s_FocusedInput != this)
            s_FocusedInput.SetFocus(false);
        m_IsFocus = focus;
        if (focus)
            s_FocusedInput = this;
        else if (s_FocusedInput == this)
            s_FocusedInput = null;
        UpdateDisplay();
    }

    void Update()
    {
        if (!m_IsFocus)
            return;
        string typed = Input.inputString;
        if (string.IsNullOrEmpty(typed))
            return;

        string newText = m_Text;
        foreach (char c in typed)
        {
            // Backspace removes the last character; other control keys (return, tab) are left to
            // the window.
            if (c == '\b')
            {
                if (newText.Length > 0)
                    newText = newText.Substring(0, newText.Length - 1);
            }
            else if (!char.IsControl(c) && newText.Length < maxCharacterLength)
            {
                newText += c;
            }
        }
        if (newText == m_Text)
            return;
        Text = newText;
        if (OnTextChange != null)
            OnTextChange(this);
    }

    void UpdateDisplay()
    {
        bool showEmpty = m_Text.Length == 0 && !m_IsFocus;
        if (inputLabel != null)
        {
            inputLabel.text = isPasswordField ? new string(passwordChar, m_Text.Length) : m_Text;
            inputLabel.gameObject.SetActive(!showEmpty);
        }
        if (emptyDisplayLabel != null)
        {
            emptyDisplayLabel.text = m_EmptyDisplayText;
            emptyDisplayLabel.gameObject.SetActive(showEmpty);
        }
    }
}
