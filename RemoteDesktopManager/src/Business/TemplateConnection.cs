/*
 * Template settings built on BaseConnection: four flags for where the template is offered, plus an
 * optional folder. The constructor and ResetTemplate both restore the defaults, with every flag
 * true and the folder empty. IsEmpty is true exactly when the template is in that default state.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
  using System;
  using System.ComponentModel;


  [Serializable()]
  public partial class TemplateConnection : BaseConnection
  {
    public TemplateConnection()
    {
      ResetTemplate();
    }

    [DefaultValue("")]
    public string Folder { get; set; }

    public bool IsEmpty
    {
      get
      {
        return UseInQuickConnect && UseInAdd && UseInHostEntry && UseInSessionTool && string.IsNullOrEmpty(Folder);
      }
    }

    [DefaultValue(true)]
    public bool UseInAdd { get; set; }
    [DefaultValue(true)]
    public bool UseInHostEntry { get; set; }
    [DefaultValue(true)]
    public bool UseInQuickConnect { get; set; }
    [DefaultValue(true)]
    public bool UseInSessionTool { get; set; }

    public TemplateConnection Clone()
    {
      // MemberwiseClone makes a shallow copy, so the copy shares any reference-typed fields it
      // inherits.
      TemplateConnection obj = this.MemberwiseClone() as TemplateConnection;
      return obj;
    }

    public void ResetTemplate()
    {
      UseInQuickConnect = true;
      UseInAdd = true;
      UseInHostEntry = true;
      UseInSessionTool = true;
      Folder = string.Empty;
    }
  }
}
