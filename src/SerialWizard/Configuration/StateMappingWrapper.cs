/*
 * Holds a T for mapping types; ApplicationState.GetValue<T> unwraps it through Instance.
 */
namespace SerialWizard.Configuration
{
  public class StateMappingWrapper<T> where T : new()
  {
    protected T obj_;

    public StateMappingWrapper()
    {
      obj_ = new T();
    }

    public StateMappingWrapper(T obj)
    {
      obj_ = obj;
    }

    /// <summary>
    /// XmlIgnore keeps Instance out of the XML.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public T Instance
    {
      get { return obj_; }
    }
  }
}
