/*
 * Forwards AutoCAD's load and unload calls to a same-named method on LBAppEntry, found in a DLL
 * loaded from the install folder held in the registry. The assembly is loaded once and cached in a
 * field, so later calls reuse it; every exception is swallowed.
 */
using System;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
namespace DalvoVex
{
    public class DraleNoPlugin : IExtensionApplication
    {
        private Assembly m_Assembly = null;
        public void Initialize()//初始化
        {
            this.ExecuteMethod("Initialize");
        }
        public void Terminate()//卸载时推出
        {
            this.ExecuteMethod("Terminate");
        }
        public void ExecuteMethod(string strMethod)
        {
            try
            {
                // A failed lookup leaves the field null, so the next call retries it.
                if (null == m_Assembly)
                {
                    string path = "";
                    if (CommonFunction.GetlbCivil3DPath(ref path))
                    {
                        m_Assembly = Assembly.LoadFrom(path + "\\LBExternalApplication.dll");
                    }
                    else
                    {
                        return;
                    }
                }
                if (null != m_Assembly)
                {
                    foreach (Type type in m_Assembly.GetTypes())
                    {
                        if (type.Namespace == "LBExternalApplication" && type.Name == "LBAppEntry")
                        {
                            MethodInfo methodInfo = type.GetMethod(strMethod);
                            if (methodInfo != null)
                            {
                                // A new instance is created on each call, so Initialize and
                                // Terminate run on separate objects; the target method must take
                                // no parameters because null arguments are passed.
                                object obj = Activator.CreateInstance(type);
                                methodInfo.Invoke(obj, null);
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
