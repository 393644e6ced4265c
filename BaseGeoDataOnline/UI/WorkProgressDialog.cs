using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BaseGeoDataOnline.UI
{
    /// <summary>
    /// Runs a piece of work once shown, with its progress text and a cancel button; it closes when
    /// the work ends and shows a failure itself.
    /// </summary>
    public sealed class WorkProgressDialog : Window
    {
        public WorkProgressDialog(string title, Func<CancellationToken, IProgress<string>, Task> work)
        {
            DialogChrome.Apply(this, title, 440, 220);
            var panel = DialogLayout.Root(title, "");
            var footer = DialogLayout.Footer(panel);
            var text = new TextBlock { Text = "正在准备…", TextWrapping = TextWrapping.Wrap };
            var cancellation = new CancellationTokenSource();
            Button cancel = null;
            cancel = DialogChrome.Button("取消", (a, e) =>
            {
                if (cancellation.IsCancellationRequested || !IsEnabled) Close(); else cancellation.Cancel();
            });
            footer.Children.Add(cancel);
            panel.Children.Add(text);
            Content = panel;
            // Closing the window cancels the work, whose end then has no dialog left to close.
            bool closed = false;
            Closed += (a, e) => { closed = true; cancellation.Cancel(); };
            ContentRendered += async (a, e) =>
            {
                try
                {
                    await work(cancellation.Token, new Progress<string>(t => text.Text = t));
                    if (!closed) DialogResult = true;
                }
                catch (OperationCanceledException) { if (!closed) DialogResult = false; }
                catch (Exception ex)
                {
                    text.Text = ex.Message;
                    text.Foreground = Brushes.Firebrick;
                    cancel.Content = UiIcons.WithText("关闭", "Close");
                    cancellation.Cancel();
                }
            };
        }
    }
}
