// Stands in for the editor framework's editor registry and the accessibility class it names.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.Registrator {
	public class EditorRegistrationInfo {
		public static readonly EditorRegistrationInfo Default = new EditorRegistrationInfo();
		readonly EditorClassInfoCollection editors = new EditorClassInfoCollection();
		public EditorClassInfoCollection Editors { get { return editors; } }
	}
	/// <summary>
	/// The registered editors by name.
	/// </summary>
	public class EditorClassInfoCollection {
		readonly Dictionary<string, EditorClassInfo> items = new Dictionary<string, EditorClassInfo>();
		public bool Contains(string name) { return items.ContainsKey(name); }
		public void Add(EditorClassInfo info) { items.Add(info.Name, info); }
		public EditorClassInfo this[string name] { get { return items[name]; } }
	}
	/// <summary>
	/// An editor's registration; keeps what an editor builds itself from.
	/// </summary>
	public class EditorClassInfo {
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, Image image, Type accessibleType) {
			Name = name;
			PropertiesType = propertiesType;
			ViewInfoType = viewInfoType;
			Painter = painter;
		}
		public string Name { get; private set; }
		public Type PropertiesType { get; private set; }
		public Type ViewInfoType { get; private set; }
		public BaseEditPainter Painter { get; private set; }
	}
}

namespace DevExpress.Accessibility {
	public class TextEditAccessible { }
}
