/*
 * Passes the inner childView element to the data context's esl method whenever that context
 * changes to a ChannelHost.
 */
#pragma warning disable 1591

namespace Views {
    
    
    /// <summary>
    /// ContextBoundView
    /// </summary>
    public sealed partial class ContextBoundView : System.Windows.Controls.UserControl {

public ContextBoundView() {
this.InitializeComponent();
this.DataContextChanged += (c, d) => {
// Null or non-ChannelHost contexts are ignored, and the previous context gets no call.
if ((d.NewValue != null) && (d.NewValue is ChannelHost)) {
((ChannelHost)(d.NewValue)).esl(this.childView);
}
};
}
}
}

#pragma warning restore 1591
