/*
 * Wraps the ProgressDynamicModel given at construction. Id reads and writes that model's id, so a
 * null data argument makes Id throw.
 */
using System;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Core.Game.Base.Model.Progress
{
    public class Progress : IModel
    {
        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }
        
        public ProgressDynamicModel Data { get; private set; }

        public Progress(ProgressDynamicModel data)
        {
            Data = data;
        }
    }
}
