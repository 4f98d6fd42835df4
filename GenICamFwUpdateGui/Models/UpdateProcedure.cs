/*
 * Updates one camera through a GenICamUpdate session in order: the updatable check, the write with
 * a progress bar, a reset with a timed wait, and the result query. Each step writes Status,
 * Progress and UpdateResult on the shared UpdateTargetInfo from worker threads. Run disposes the
 * session at its end, so each instance runs once.
 */
using LibZenvobexBase2Cs;
using NLog;
using System.Threading;
using System;
using System.Threading.Tasks;

namespace GenICamFwUpdateGui.Models
{
    /// <summary>
    /// Stage reported by UpdateException when an update stops.
    /// </summary>
    enum UpdateProgress
    {
        CheckUpdatable,
        Writing,
        CheckUpdateResult
    }

    class UpdateProcedure
    {
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();

        readonly UpdateTargetInfo _updateTargetInfo;
        readonly GenICamUpdate _updator;

        public UpdateProcedure(UpdateTargetInfo updateTargetInfo)
        {
            _updateTargetInfo = updateTargetInfo;

            string cid = updateTargetInfo.CameraInfo.ConnectionID;
            string gufPath = updateTargetInfo.GufFileInfo.LocationPath;

            _updator = new GenICamUpdate(in cid, in gufPath);
        }

        /// <summary>
        /// Pause in milliseconds between the check and the write, and between the write and the
        /// reset. Thread.Sleep blocks the Parallel.For worker meanwhile.
        /// </summary>
        int Wait = 1000;

        /// <summary>
        /// Only UpdateException is caught; anything else leaves Status as it was and propagates to
        /// the caller. Status is cleared on both success and a caught failure. The native session
        /// is released in every case.
        /// </summary>
        public int Run()
        {
            try
            {
                CheckUpdatable();
                Thread.Sleep(Wait);

                WritePackageToCamera();
                Thread.Sleep(Wait);

                DeviceReset();
                CheckUpdateResult();               
            }
            catch (UpdateException ex)
            {
                s_logger.Error("Failed to update({})", ex.Progress);
            }
            finally
            {
                _updator.Dispose();
            }

            _updateTargetInfo.Status = string.Empty;

            return 0;
        }

        void CheckUpdatable()
        {
            s_logger.Info("[{}] Check updatable", _updateTargetInfo);

            var isUpdatable = _updator.IsUpdatable();

            s_logger.Info("[{}] Is updatable({})", _updateTargetInfo, isUpdatable);

            if (!isUpdatable)
            {
                // UpdateResult is set before throwing because Run's catch only logs and does not
                // touch it.
                _updateTargetInfo.UpdateResult = "Failed";
                throw new UpdateException(UpdateProgress.CheckUpdatable);
            }
        }

        void WritePackageToCamera()
        {
            s_logger.Info("[{}] Start to write package to camera.", _updateTargetInfo);
            _updateTargetInfo.Status = "Writing";
            var maximumTimeout = _updator.GetMaximumExecutionTimeoutMs();
            var isFinished = false;

            // Update runs on a separate task while this thread drives the progress bar below.
            var t1 = Task.Run(() =>
            {
                try
                {
                    _updator.Update();
                }
                finally
                {
                    // Set on a throw too, so the bar does not wait out the whole timeout.
                    isFinished = true;
                }
            });

            Task.Run(async () =>
            {
                // The bar fills in 100 steps across the maximum timeout and stops early once
                // Update ends. With 60000 ms each step waits 600 ms, so a write done at about 3 s
                // leaves the bar near 5 before it jumps to 100. Below 100 ms, integer division
                // makes each delay 0.
                for (var i = 0; i < 100; i++)
                {
                    _updateTargetInfo.Progress = i;

                    await Task.Delay(maximumTimeout / 100);

                    if (isFinished)
                        break;
                }
                _updateTargetInfo.Progress = 100;
            }).Wait();

            // Wait rethrows an Update failure wrapped in AggregateException, which Run does not
            // catch.
            t1.Wait();
        }

        void DeviceReset()
        {
            int waitToRebootMs = _updator.GetDiscoveryDelayMsAfterReset();

            s_logger.Info("[{}] Device reset. Wait {}ms to reboot.", _updateTargetInfo, waitToRebootMs);

            _updateTargetInfo.Progress = 0;
            _updateTargetInfo.Status = "Waiting reboot";
            _updator.DeviceReset();

            Task.Run(async () =>
            {
                s_logger.Debug("wait to reboot({})ms", waitToRebootMs);

                // Unlike the write bar, nothing ends this loop early, so it always waits the full
                // discovery delay before the result is queried. For example, 20000 ms gives 100
                // steps of 200 ms.
                for (var i = 0; i < 100; i++)
                {
                    _updateTargetInfo.Progress = i;

                    await Task.Delay(waitToRebootMs / 100);
                }
                _updateTargetInfo.Progress = 100;
            }).Wait();
        }

        void CheckUpdateResult()
        {
            _updateTargetInfo.Progress = 0;
            _updateTargetInfo.Status = "Check update result";

            var isSucceed = _updator.IsSucceed();

            s_logger.Info("[{}] Check update result({}).", _updateTargetInfo, isSucceed);

            // This is the only place that sets Succeed.
            _updateTargetInfo.UpdateResult = isSucceed? "Succeed": "Failed";
        }
    }
}
