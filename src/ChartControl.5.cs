public partial class ChartControl : System.Windows.Forms.Control {
}
