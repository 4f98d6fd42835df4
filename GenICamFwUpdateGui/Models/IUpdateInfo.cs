/*
 * Release details of an update: description, version, and release notes as text or URL.
 */
namespace GenICamFwUpdateGui.Models
{
    interface IUpdateInfo
    {
        string Description { get; }
        string Version { get; }
        string ReleaseNotes { get; }
        string ReleaseNotesUrl { get; }
    }
}
