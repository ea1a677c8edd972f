/*
 * The design-time editor named by Axis.DateTimeFormat. It adds no editing of its own, so the
 * property grid edits the format string as plain text.
 */
using System.Drawing.Design;

namespace Dratalin.GI{
  public class FormatEditor : UITypeEditor{
  }
}
