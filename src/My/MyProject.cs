namespace Driver_Installer.My {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    internal static class MyProject {
        
        private static readonly MyComputer m_Computer = new MyComputer();
        
        [System.Diagnostics.DebuggerHiddenAttribute()]
        internal static MyComputer Computer {
            get {
                return m_Computer;
            }
        }
    }
}
