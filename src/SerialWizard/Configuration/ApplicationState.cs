using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.Serialization.Formatters;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using System.IO;


namespace SerialWizard.Configuration
{
  /// <summary>
  /// A type that is fully dynamic and is gathers and saves state to a known
  /// XML based store
  /// </summary>
  /// 
  /// <remarks>
  /// <para>
  /// The specification of Application state is evolving in that there are certain 
  /// interfaces that are being developed that will allow for the saving of configuration
  /// and session state. In order to maintain a coherent way to make this happen all
  /// application state savings should be done through derivatives of this class.
  /// </para>
  /// <para>Application State persistence uses the concept of a wrapper type for all
  /// objects that are being persisted.  The wrapper type holds all the objects as public
  /// fields such that the .NET XML serialization libraries can pick up and process.</para>
  /// <para>Before any object is saved, the state <b>must</b> be added via the Add() memeber.
  /// in order for the type to be seen appropriately as a persistence capable type.</para>
  /// <para>All Objects that are stored should have a default constructor.</para>
  /// <para>In order to restore state, the object does <i>not</i> have to have the same
  /// shape as the original object's persisted, thanks to the definition of a Mapping type. 
  /// It is assumed that all fields of the object instance are directly set. 
  /// </para>
  /// <para>Post-processing work is allowed for when the types are being restored.  If a particular
  /// type has to always maintain a set of states that are not completely derived by its own
  /// state fields, it is up to the caller to ensure that those new states are brought back to
  /// life, after deserialization has been completed. The formal mechanism for doing this is to add
  /// the type of interest to the state database via the AddType member method and fill in the 
  /// post-process delegate with the method that implements the post-processing.  Every mapping
  /// that is added and not null will have its post-process delegated called after each type instance has
  /// been deserialized.</para>
  /// </remarks>
  public class ApplicationState
  {
    /// <summary>
    /// The object that holds the state of the wrapper class instance
    /// </summary>
    private object stateObject_;


    /// <summary>
    /// Used to associate a type with an alternate, for restoration needs
    /// </summary>
    private Dictionary<Type, Type> mapping_ = new Dictionary<Type, Type>();

    /// <summary>
    /// A list of target types that is filled in as objects are added to this wrapper type.
    /// </summary>
    private ICollection<TargetTypeInformation> types_ = new LinkedList<TargetTypeInformation>();

    /// <summary>
    /// The list of objects that are to be stored as part of the state database
    /// </summary>
    private IList objects_ = new ArrayList();

    /// <summary>
    /// A delegate typedef for the post-processing routine.  This must be set prior to 
    /// AddType when deserializing.
    /// </summary>
    public delegate void PostProcessDelegate(object instance, object context);

    /// <summary>
    /// Instance state to be used for the post processing that may occur.
    /// </summary>
    private class InstanceState
    {
      private object state_;
      private ApplicationState.PostProcessDelegate postProcessor_;

      public InstanceState(object state, ApplicationState.PostProcessDelegate ppd)
      {
        state_ = state;
        postProcessor_ = ppd;
      }

      public object State
      {
        get { return state_; }
      }

      public ApplicationState.PostProcessDelegate PostProcessor
      {
        get { return postProcessor_; }
      }
    }

    /// <summary>
    /// Define the types to be serialized and post-process delegate (if any),
    /// that are outfitted on this application state wrapper
    /// </summary>
    private class TargetTypeInformation
    {
      private Type type_;
      private object context_;
      private ApplicationState.PostProcessDelegate postProcessor_;


      internal TargetTypeInformation(Type t, object context, ApplicationState.PostProcessDelegate ppd)
      {
        type_ = t;
        context_ = context;
        postProcessor_ = ppd;
      }

      internal Type Type
      {
        get { return type_; }
      }

      internal object Context
      {
        get { return context_; }
      }

      internal ApplicationState.PostProcessDelegate PostProcessor
      {
        get { return postProcessor_; }
      }
    }


    /// <summary>
    /// Adds instances to the state database.
    /// </summary>
    /// <param name="instance"></param>
    public void Add(object instance)
    {
      // Null is rejected because its type is needed to define a wrapper field.
      if (instance == null)
      {
        throw new ArgumentException("Object reference must be valid", "instance");
      }
      // Contains uses Equals, so two distinct objects that compare equal count as duplicates.
      if (objects_.Contains(instance))
      {
        throw new ArgumentException("Object already in persistence list", "instance");
      }

      objects_.Add(instance);
      // Objects and types are appended together, so the Nth object lines up with the Nth
      // registered type and wrapper field; AddType calls made separately shift that alignment.
      AddType(instance.GetType());
    }

    /// <summary>
    /// Adds a type of interest to the state database
    /// </summary>
    /// <param name="t">The type of interest</param>
    /// <param name="context">Context object to pass to post-processor.  This can be null, which is the
    /// default.</param>
    /// <param name="ppd">Post-processing delegate to use, if any (null if none)</param>
    /// <remarks>This <b>must</b> be called prior to reading from the underlying store (XML), so
    /// that the type can be properly constructed and associated with its post-processing
    /// delegate</remarks>
    public void AddType(Type t, object context, PostProcessDelegate ppd)
    {
      // Types are kept in insertion order; that order fixes the field index, the field name and
      // the post-processor order, so restore must register them in the same order as save.
      types_.Add(new TargetTypeInformation(t, context, ppd));
    }

    /// <summary>
    /// Adds a type of interest to the state database
    /// </summary>
    /// <param name="t">The type of interest</param>
    public void AddType(Type t)
    {
      AddType(t, null, null);
    }

    /// <summary>
    /// Saves the state to an XML file
    /// </summary>
    /// <param name="fileName">The file to save</param>
    public void Persist(String fileName)
    {
      using (FileStream strm = File.Create(fileName))
      {
        Persist(strm);
      }
    }

    /// <summary>
    /// Saves the state to an XML stream
    /// </summary>
    /// <param name="strm">The stream to save to.  The strm must be a write enabled stream or an exception
    /// will be thrown "wrapping" the real exception with an ApplicationStateException. Given that this
    /// is a file-based configuration, using a memory-only stream will probably result in an empty
    /// recordset.</param>
    public void Persist(Stream strm)
    {
      try
      {
        // The wrapper type is rebuilt from the current type list on every call, so types must all
        // be registered before persisting.
        Type targetType = CreateStateWrapperType();
        Object stateObj = Activator.CreateInstance(targetType);

        PopulateStateObject(stateObj);

        // Serialize the type to the stream that was passed in.
        XmlSerializer xmls = new XmlSerializer(targetType);
        // Any serialization failure, including a read-only stream, is rethrown wrapped in
        // ApplicationStateException.
        xmls.Serialize(strm, stateObj);
        
      }
      catch (Exception ex)
      {
        throw new ApplicationStateException("Error persisting object state. Consult inner exception for " +
            "more information.", ex);
      }
    }


    /// <summary>
    /// Attempts to restore from state
    /// </summary>
    /// <param name="fileName">The filename to restore from</param>
    /// <returns></returns>
    /// <remarks>If the file exists, it is attempted to open, otherwise,
    /// false is returned.  An exception can be thrown as well for fatal
    /// errors.</remarks>
    public bool TryRestore(String fileName)
    {
      try
      {
        // A missing file returns false without an exception; only the existence check separates
        // the two outcomes.
        if (File.Exists(fileName))
        {
          using (FileStream strm = File.Open(fileName, FileMode.Open))
          {
            Restore(strm);
            return true;
          }

        }
      }
      catch (IOException)
      {
        throw;
      }

      return false;
    }

    /// <summary>
    /// Restore attempt from an already opened stream
    /// </summary>
    /// <param name="strm">Stream to open the configuration from</param>
    public void Restore(Stream strm)
    {
      try
      {
        Type targetType = CreateStateWrapperType();
        XmlSerializer xmls = new XmlSerializer(targetType);
        // The deserialized wrapper replaces any earlier state; GetValue reads from it, so Restore
        // must succeed before GetValue is called.
        stateObject_ = xmls.Deserialize(strm);

        PostProcessStateRestore(stateObject_);
      }
      catch (Exception)
      {
        throw;
      }
    }


    /// <summary>
    /// Gets the value of a particular instance with updated information for the post
    /// processor, also updated.
    /// </summary>
    /// <typeparam name="T">The type of value to get</typeparam>
    /// <param name="index">The index of the type to get</param>
    /// <param name="value">The value being sought</param>
    /// <returns>The type instance being retrieved</returns>
    public T GetValue<T>(int index, out T value) where T : new()
    {
      // When T was mapped, the stored field holds a StateMappingWrapper<T>, and its Instance is
      // returned; otherwise the field value is cast directly.
      Object obj = GetValue(index, typeof(T));
      StateMappingWrapper<T> smw = obj as StateMappingWrapper<T>;
      value = (smw != null) ? smw.Instance : (T) obj;

      return value;
    }


    /// <summary>
    /// Retrieves the value of some index that has been indicated as
    /// a State that was originally added to this stated class
    /// </summary>
    ///<remarks>
    /// Ths index must be within the bounds of the types added to the application state
    /// instance.
    /// </remarks>
    /// <param name="index">The index to retrieve the state of</param>
    /// <param name="t">The type that the state is supposed to be (defined as a safety net)</param>
    /// <returns>A valid object that is of the same type as those saved in the state.  This can be
    /// a mapping object or the target object directly.</returns>
    public Object GetValue(int index, Type t)
    {
      // Only the upper bound is checked; a negative index fails later when no field with that name
      // exists.
      if (index >= types_.Count)
      {
        throw new IndexOutOfRangeException(string.Format("Parameter 'index={0}' must be in range [0 - {1}]",
            index, types_.Count - 1));
      }

      Type targetType = GetTargetType(t);
      // The field name must match the one built in CreateStateWrapperType, such as "Settings_0"
      // for type Settings at index 0.
      String fieldName = MakeFieldName(targetType, index);

      return stateObject_.GetType().GetField(fieldName).GetValue(stateObject_);
    }

    /// <summary>
    /// Adds a mapping to the state database.
    /// </summary>
    /// <param name="t">The type of object to use for persistence</param>
    /// <param name="mapper">The type of object that defines the mapping for <i>t</i></param>
    /// <remarks>When an object of type <i>t</i> is encountered, the <i>mapper</i> is populated
    /// with values and used in the serialization/deserialization process</remarks>
    public void AddMapping(Type t, Type mapper)
    {
      // Dictionary.Add throws when the same type is mapped twice.
      mapping_.Add(t, mapper);
    }


    /// <summary>
    /// Traverses the state object being restored and calls the post processing delegate
    /// for all instances where that function is non-null.
    /// </summary>
    /// <param name="stateObject"></param>
    private void PostProcessStateRestore(object stateObject)
    {
      // This relies on GetFields returning fields in declaration order so that fis[index] pairs
      // with the index-th registered type.
      FieldInfo[] fis = stateObject.GetType().GetFields();
      int index = 0;
      
      foreach (TargetTypeInformation tti in types_)
      {
        if (tti.PostProcessor != null)
        {
          // The delegate receives the field value, which may be a mapping wrapper rather than the
          // target object.
          tti.PostProcessor(fis[index].GetValue(stateObject), tti.Context);
        }
        ++index;
      }
    }

    /// <summary>
    /// Retrieves the target type for type lookup in the stateObject_
    /// </summary>
    /// <param name="t">The type of interest to use for mapping</param>
    /// <returns>The target type to use</returns>
    private Type GetTargetType(Type t)
    {
      // A mapped type is replaced by its mapper; unmapped types are used as they are.
      return mapping_.ContainsKey(t) ? mapping_[t] : t;
    }

    /// <summary>
    /// Populate an object state based on the contents being held
    /// </summary>
    /// <param name="stateObj">The state model being saved to an XML file</param>
    private void PopulateStateObject(Object stateObj)
    {
      Type t = stateObj.GetType();
      int index = 0;

      foreach (object obj in objects_)
      {
        // A mapped object is wrapped through its mapper's single-argument constructor before
        // storing.
        object oobj = (mapping_.ContainsKey(obj.GetType()) ? CreateStateHolder(mapping_[obj.GetType()], obj)
            : obj);
        // The index counts every stored object, so a name like "Port_3" fails to resolve when the
        // objects and types lists get out of step.
        FieldInfo fi = t.GetField(MakeFieldName(oobj.GetType(), index++));
        fi.SetValue(stateObj, oobj);
      }
    }

    /// <summary>
    /// Creates a valid field name from the type and index specified
    /// </summary>
    /// <param name="type"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private String MakeFieldName(Type type, int index)
    {
      // Type.Name omits the namespace, so the index suffix keeps two same-named types or repeated
      // types apart.
      return string.Format("{0}_{1}", type.Name, index);
    }

    /// <summary>
    /// Creats a state holder for the type, using a public value constructor.
    /// </summary>
    /// <param name="type">The type to create</param>
    /// <param name="item">The item being passed to the routine, this is created it is assumed 
    /// </param>
    /// <returns></returns>
    private object CreateStateHolder(Type type, object item)
    {
      // The mapper must have a public constructor accepting the original object.
      return Activator.CreateInstance(type, new object[] { item });
    }

    /// <summary>
    /// Creates the type used for state persistence
    /// </summary>
    /// <returns></returns>
    private Type CreateStateWrapperType()
    {
      AssemblyName aname = new AssemblyName();
      aname.Name = "ApplicationState.Data";
      aname.Version = new Version("1.0.0.0");
      // A new dynamic assembly is defined on each call and lives for the rest of the app domain,
      // because Run-only assemblies cannot be unloaded.
      AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(aname,
          AssemblyBuilderAccess.Run);

      ModuleBuilder mb = ab.DefineDynamicModule("ApplicationState.Data");
      TypeBuilder dynamicType = mb.DefineType("StateWrapper", TypeAttributes.Public);

      int index = 0;
      foreach (TargetTypeInformation tti in types_)
      {
        Type targetType = GetTargetType(tti.Type);
        // Each field is public so XmlSerializer picks it up; its type is the mapper when one is
        // registered.
        dynamicType.DefineField(MakeFieldName(targetType, index++), targetType,
            FieldAttributes.Public);

      }

      return dynamicType.CreateType();
    }
  }
}
