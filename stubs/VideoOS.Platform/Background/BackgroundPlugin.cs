// Stand-in for the video-management host's SDK: the base of a plug-in's background task, which the host starts in the environments it names.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();

        public virtual List<EnvironmentType> TargetEnvironments
        {
            get { return new List<EnvironmentType>(); }
        }
    }
}
