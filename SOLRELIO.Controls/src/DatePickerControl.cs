namespace SOLRELIO.Controls
{
    using SOLRELIO.Controls;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Reflection;

    /// <summary>
    /// this class extends the date picker class of the WPF library
    /// it exposes the inner text box of the picker and clears its watermark
    /// </summary>
    /// 
    public class DatePickerControl: DatePicker
    {
        public DatePickerTextBox TextBox;

        /// <summary>
        /// The inner text box is private in DatePicker, so reflection fetches it after every
        /// render. Clearing the watermark removes the placeholder text, and failures are only
        /// logged.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            try
            {

                FieldInfo fieldInfo = typeof(DatePicker).GetField("_textBox", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    TextBox = (DatePickerTextBox)fieldInfo.GetValue(this);
                                       
                    PropertyInfo prop = typeof(DatePickerTextBox).GetProperty("Watermark", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                    if (prop != null)
                    {
                        prop.SetValue(TextBox, "", null);
                    }


                }
            }
            catch (System.Exception e)
            {
                Log.Error("Exception Captured", e);
            }
        }
    }
}
