/*
 * Entry that turns typed text into token labels in a flow box. Typing a separator commits the text
 * if a ValidateToken handler accepts it. Losing focus commits the text if it passes
 * IsEmailFormatValid and otherwise clears it. Tokens are read back from the visible labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Controls;

public class TokenEntryBox : CustomBox
{
    public delegate bool ValidateTokenHandler(TokenEntryBox sender, string value);
    public event ValidateTokenHandler ValidateToken;
    [UI] private readonly Box boxTokens = default;
    [UI] private readonly Entry txtToken = default;
    [UI] private readonly FlowBox fbTokens = default;

    public char[] Separators { get; set; } = [';', ','];
    public int MaxTokenCount { get; set; } = -1;

    public TokenEntryBox() : base()
    {
        Init();
    }
    
    /// <summary>
    /// A MaxTokenCount of -1 means no limit; with a limit of 3 and three tokens present, further
    /// tokens are refused.
    /// </summary>
    public bool MaxTokenReached => MaxTokenCount != -1 && GetTokenList().Count >= MaxTokenCount;
    public Entry Entry => txtToken;

    public List<string> GetTokenList()
    {
        return fbTokens.GetAllChildrenOfType<Label>().Where(lbl => lbl is { Visible: true }).Select(lbl => lbl.Text).ToList();
    }
    
    private void Init()
    {
        txtToken.Buffer.InsertedText += OnBufferInsertedText;
        
        txtToken.FocusOutEvent += (_,_) =>
        {
            if (!MaxTokenReached && txtToken.Buffer.Text.IsEmailFormatValid())
            {
                AddToken(txtToken.Buffer.Text);
            }
            else
            {
                txtToken.Buffer.Text = string.Empty;
            }
        };
    }

    private void OnBufferInsertedText(object o, InsertedTextArgs args)
    {
        // Only the first inserted character is checked, which covers single keystrokes.
        var lastChar = args.Chars[0];

        if (!Separators.Contains(lastChar) || MaxTokenReached)
        {
            return;
        }

        // Removes every occurrence of the typed separator from the buffer, so "abc;" becomes
        // "abc".
        string value = txtToken.Buffer.Text.Replace(lastChar.ToString(), string.Empty);

        // Without a ValidateToken subscriber, typing a separator never creates a token.
        if (ValidateToken == null || !ValidateToken.Invoke(this, value))
        {
            return;
        }

        AddToken(value);
    }
    
    private void AddToken(string token)
    {
        if (MaxTokenReached)
        {
            return;
        }
        
        var child = new TokenFlowBoxChild(token);
        fbTokens.Add(child);
        txtToken.Buffer.Text = string.Empty;
    }
}
