/*
 * Single-method contract for report viewers: refresh the content they display.
 */
namespace Client.Interfaces;

public interface IReportViewer
{
    void RefreshContent();
}
