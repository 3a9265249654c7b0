namespace Dradavio
{
    /// <summary>
    /// Plain (non-MonoBehaviour) singleton: the first read of I creates the instance.
    /// </summary>
    public class SingletonObj<T> where T : class, new()
    {
        private static T instance;
        public static T I => instance ??= new T();
    }
}
