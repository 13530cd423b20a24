using System.ComponentModel;
using System.Windows.Input;
using Xunit;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.UI;

public class ViewModelAndCommandTests
{
    [Fact]
    public void PropertyChange_IsRaisedOnce_AndNotForAnEqualValue()
    {
        var viewModel = new UIToolBarIconItemViewModel();
        var raised = new List<string?>();
        ((INotifyPropertyChanged)viewModel).PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        viewModel.ToolTip = "tip";
        viewModel.ToolTip = "tip";

        Assert.Equal(new[] { nameof(UIToolBarIconItemViewModel.ToolTip) }, raised);
    }

    [Fact]
    public void DelegateCommand_AsICommand_ChecksAndRunsWithItsParameter()
    {
        object? executedWith = null;
        ICommand command = new DelegateCommand(p => executedWith = p, p => p is int);

        Assert.False(command.CanExecute("text"));
        Assert.True(command.CanExecute(5));
        command.Execute(5);

        Assert.Equal(5, executedWith);
    }
}
