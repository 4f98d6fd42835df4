/*
 * Holds the list of cameras chosen for update and logs each change to it. On ApplyRequest it runs
 * one UpdateProcedure per entry concurrently, then empties the list.
 */
using NLog;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Specialized;

namespace GenICamFwUpdateGui.Models
{
    class UpdateManager        
    {
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Targets bound to the view; each add or remove is logged by the constructor's
        /// subscription.
        /// </summary>
        public ReactiveCollection<UpdateTargetInfo> UpdateTargetInfos { get; set; } = new ReactiveCollection<UpdateTargetInfo>();

        public UpdateManager()
        {
            SubscribeUpdateTargetInfoChange();
        }

        public async Task<int> ApplyRequest()
        {
            s_logger.Info("Update start");

            await UpdateTaskRun();

            // This runs only after every procedure has returned, so the list is emptied even when
            // some updates ended as Failed.
            UpdateTargetInfos.Clear();

            return 0;
        }

        private void SubscribeUpdateTargetInfoChange()
        {
            UpdateTargetInfos.ToCollectionChanged()
            .Subscribe(v =>
            {
                // Reset is raised by Clear and carries no single item, so it is left out of the
                // per-item log.
                if (v.Action != NotifyCollectionChangedAction.Reset)
                {
                    s_logger.Info("{} ConnectionID({}) VersionTo({})",
                        v?.Action.ToString(),
                        v?.Value.CameraInfo.ConnectionID,
                        v?.Value.GufFileInfo.Info.Version);

                    s_logger.Info("Number of update({})", UpdateTargetInfos.Count());
                }
            });
        }

        private async Task<int> UpdateTaskRun()
        {
            s_logger.Debug("Create UpdateTask.");

            List<UpdateProcedure>tasks = new List<UpdateProcedure>();

            foreach (var target in UpdateTargetInfos)
            {
                s_logger.Info("Update target({}) versionTo({})",
                    target.CameraInfo.ConnectionID,
                    target.GufFileInfo.Info.Version);

               tasks.Add(new UpdateProcedure(target));
            }

            await UpdateParallel(tasks);

            return 0;
        }

        private async Task<int> UpdateParallel(List<UpdateProcedure> procedures)
        {
             // Parallel.For blocks until all procedures finish, so it runs inside StartNew to keep
             // the awaiting caller's thread free. An exception other than UpdateException that
             // escapes a Run surfaces here wrapped in AggregateException.
             await Task.Factory.StartNew(() =>
             {
                 System.Threading.Tasks.Parallel.For(0, procedures.Count, n =>
                 {
                     procedures[n].Run();
                 });
             });

            return 0;
        }

    }
}
