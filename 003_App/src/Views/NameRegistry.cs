using System.Collections.Generic;

namespace Views
{
    /// <summary>
    /// Gives each new dock window a name no open window holds, and takes the name back when the
    /// window goes, so that it can be given out again.
    /// </summary>
    public sealed class NameRegistry
    {
        private readonly HashSet<string> windowNames = new HashSet<string>();

        /// <summary>
        /// The view model's type name and the first free number, for example GeoPlotterViewModel1;
        /// a window Name must be an identifier.
        /// </summary>
        public string CreateWindowName(ViewModelBase3 viewModel)
        {
            var prefix = viewModel.GetType().Name;
            var number = 1;
            while (this.windowNames.Contains(prefix + number))
                number++;
            var name = prefix + number;
            this.windowNames.Add(name);
            return name;
        }

        /// <summary>
        /// Returns false when the name was not given out here.
        /// </summary>
        public bool TryRemoveKeyBinding(string name)
        {
            return this.windowNames.Remove(name);
        }
    }
}
