/*
 * Wraps a single field value of any type and exposes it read-only through Value; ToString renders
 * a null value as an empty string instead of throwing, and otherwise uses the value's own string
 * form.
 */
namespace Eltemex.Data
{
	/// <summary>
	/// 数据字段类，用于字段处理
	/// </summary>
    public class DataField
    {
        private object field;
        public DataField(object field)
        {
            this.field = field;
        }
        public static bool NullIsEmpty = true;
        public object Value
        {
            get { return field; }
        }
        //返回字符串格式
        public override string ToString()
        {
            if (field == null)
            {
                return "";
            }
            return field.ToString();
        }
        public int ToInt()
        {
            return 0;
        }
        public float ToFloat()
        {
            return 0F;
        }
        public bool ToBool()
        {
            return false;
        }
    }
}
