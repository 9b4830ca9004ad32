/*
 * Signal argument through which handlers decide whether a project load is aborted. The first
 * assignment fixes the answer, and every later assignment must repeat it.
 */
using System;

namespace DorveTo.Core.Common.Domain.Project {
    internal class ProjectLoadedSignalArgs {
        private bool _isReturnPropertyDirty;
        private bool _abortProjectLoad;

        public bool MustProjectLoadBeAborted {
            get => _abortProjectLoad;
            // Setting true and then false throws InvalidOperationException, while setting true and
            // then true again is accepted.
            set {
                if (!_isReturnPropertyDirty) {
                    _abortProjectLoad = value;
                }
                else if (_abortProjectLoad != value) {
                    throw new InvalidOperationException("Dirty around here");
                }

                _isReturnPropertyDirty = true;
            }
        }
    }
}
