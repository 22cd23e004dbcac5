/*
 * Base class for view models that supplies property-change notification and a deep copy.
 * Subclasses call RaisePropertyChanged with either a name or a lambda such as () => Name. The
 * lambda form is checked to point at an instance property, then reduced to that property's name.
 * Clone round-trips the object through BinaryFormatter, so subclasses must also be serializable,
 * and the copy has no PropertyChanged subscribers. OnCanExecute returns true and fits the
 * predicate parameter of DelegateCommand.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace DALMEVIA.VALMENO.Common.Library {
    [Serializable]
    public class ViewModelBase : INotifyPropertyChanged,ICloneable {

        #region 公用方法
        /// <summary>
        /// The backing field is marked NonSerialized, so subscribers on this event are not part
        /// of the serialized graph when Clone runs.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void RaisePropertyChanged(string propertyName) {
            // With no subscribers the event is null, so raising it is skipped.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 属性改变
        /// </summary>
        /// <param name="propertyExpression"></param>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) {
            if (propertyExpression == null) {
                throw new ArgumentNullException("propertyExpression");
            }

            // A lambda like () => Name has a MemberExpression body. A method call or a constant
            // does not, and is rejected here.
            var memberExpression = propertyExpression.Body as MemberExpression;

            if (memberExpression == null) {
                throw new ArgumentException("propertyExpression参数必须指向类型T的属性。");
            }

            // A field access is also a MemberExpression, so this cast is what rejects fields.
            var propertyInfo = memberExpression.Member as PropertyInfo;

            if (propertyInfo == null) {
                throw new ArgumentException("propertyExpression 参数必须指向类型T的属性。");
            }

            // Passing true also finds non-public getters, so a property with a private getter is
            // still accepted.
            MethodInfo getMethodInfo = propertyInfo.GetGetMethod(true);

            if (getMethodInfo.IsStatic) {
                throw new ArgumentException("propertyExpression 不能是静态属性。");
            }

            this.RaisePropertyChanged(memberExpression.Member.Name);
        }
        /// <returns>创建一个object，并且对象的值复制源实例的值</returns>
        public object Clone() {

            // Copies the whole object graph reachable from instance fields. A field of a
            // non-serializable type makes Serialize throw SerializationException.
            MemoryStream ms = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter();

            formatter.Serialize(ms, this);
            // Rewinds the stream so Deserialize reads from the first byte that Serialize wrote.
            ms.Position = 0;
            return formatter.Deserialize(ms);
        }

        /// <summary>
        /// false表示不可以进入
        /// </summary>
        /// <param name="arg"></param>
        public bool OnCanExecute(object arg) {
            // Returns a fixed true, so a command using this predicate is always enabled.
            return true;
        }
        #endregion

    }

}
