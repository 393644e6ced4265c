using System.ComponentModel;

namespace BaseGeoDataOnline.DTO
{
    /// <summary>
    /// One attribute of a record: the field index and name, the value being edited and the POI
    /// property it is filled from.
    /// </summary>
    public class FieldAndValueDto : INotifyPropertyChanged
    {
        private object _value;

        public int 序号 { get; set; }
        public string 字段名称 { get; set; }
        public bool IsReadOnly { get; set; }
        public string 对应Poi字段 { get; set; }

        /// <summary>Raises PropertyChanged so a bound box shows a value filled in from code.</summary>
        public object 字段值
        {
            get { return _value; }
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(字段值)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
