/*
 * Flow box child that shows one token in a label; its remove handler takes it out of its parent
 * FlowBox and then disposes it.
 */
using System;
using Client.Utils;
using Gtk;

namespace Client.Views.Controls;

public class TokenFlowBoxChild : CustomFlowBoxChild
{
    [UI] private readonly Label lblToken = default;

    public TokenFlowBoxChild(string token) : base()
    {
        lblToken.Text = token;
    }

    public string Token => lblToken.Text;

    private void OnRemove(object sender, EventArgs args)
    {
        if (Parent is FlowBox parent)
        {
            parent.Remove(this);
        }
        
        Dispose();
    }
}
