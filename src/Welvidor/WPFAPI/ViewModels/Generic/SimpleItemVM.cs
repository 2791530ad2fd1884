namespace Welvidor.WPFAPI.ViewModels.Generic
{
    /// <summary>
    /// A list item that carries the object it stands for.
    /// </summary>
    public class SimpleItemVM<T> : SimpleItemVM
    {
        public SimpleItemVM(string text1, T attachment) : base(text1)
        {
            Attachment = attachment;
        }

        public T Attachment { get; set; }
    }
}
