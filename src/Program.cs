namespace jp.lanleto.filedivider {

    /// <summary>
    /// Starts FileDivider.exe: FileDivider.exe [options] folder
    /// </summary>
    public class Program {
        public static void Main(string[] args) {
            new FileDivider().main(args);
        }
    }
}
