/*
 * Class-level attribute, repeatable and not inherited, that hands a type descriptor to the base
 * attribute and records an accompanying view-model type fixed at construction.
 */
using System;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.RemoteDesktopManager.Business.PresentationModels;

namespace Client
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited=false)]
	public class AvaloniaEditorForTypeDescriptorAttribute : EditorForTypeDescriptorAttribute
	{
		public AvaloniaEditorForTypeDescriptorAttribute(Type typeDescriptor, Type viewModelType)
			: base(typeDescriptor)
		{
			this.ViewModelType = viewModelType;
		}


		public Type ViewModelType { get; private set; }
	}
}
