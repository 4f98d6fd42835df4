/*
 * Pairs one camera with the GUF update chosen for it. It also holds Status, Progress and
 * UpdateResult, which UpdateProcedure changes during the update and a bound view can observe.
 */
using Prism.Mvvm;

namespace GenICamFwUpdateGui.Models
{
    class UpdateTargetInfo : BindableBase
    {
        private string status;
        private int progress;
        private string updateResult;

        public ICameraInfo CameraInfo { get; }
        public IGufUpdate GufFileInfo { get; }
        public string GufFilePath { get; }

        public string Status
        {
            get { return status; }
            // SetProperty raises PropertyChanged only when the new value differs.
            set { SetProperty(ref status, value); }
        }

        public int Progress
        {
            get { return progress; }
            set { SetProperty(ref progress, value); }
        }

        public string UpdateResult
        {
            get { return updateResult; }
            set { SetProperty(ref updateResult, value); }
        }

        public UpdateTargetInfo(ICameraInfo cameraInfo, IGufUpdate gufFileInfo)
        {
            CameraInfo = cameraInfo;
            GufFileInfo = gufFileInfo;
        }

        public override string ToString()
        {
            // The connection ID doubles as the tag in UpdateProcedure's log lines.
            return CameraInfo.ConnectionID;
        }
    }
}
