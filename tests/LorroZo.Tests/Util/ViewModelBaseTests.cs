using Xunit;

namespace LorroZo.Tests.Util
{
    public class ViewModelBaseTests
    {
        private sealed class Dialog : ViewModelBase
        {
            public void Apply() => ApplyChanges();
        }

        [Fact]
        public void Applying_closes_the_dialog_with_true()
        {
            var dialog = new Dialog();
            string raised = null;
            dialog.PropertyChanged += (s, e) => raised = e.PropertyName;

            dialog.Apply();

            Assert.True(dialog.DialogResult);
            Assert.Equal(nameof(ViewModelBase.DialogResult), raised);
        }
    }
}
