using Xunit;

namespace LorroZo.Tests.Shell
{
    public class NamingDialogTests
    {
        [Fact]
        public void Naming_dialog_confirms_only_with_a_name_and_then_closes_accepted()
        {
            var item = new LabeledItem { Title = "t", Header = "h", Name = "" };
            Assert.False(item.ApplyChangesCommand.CanExecute(null));

            item.Name = "Survey 1";
            Assert.True(item.ApplyChangesCommand.CanExecute(null));
            item.ApplyChangesCommand.Execute(null);
            Assert.True(item.DialogResult);
        }
    }
}
