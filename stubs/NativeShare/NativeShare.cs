// Stand-in for the NativeShare plug-in: keeps the files handed to the system share sheet.
using System.Collections.Generic;

public class NativeShare
{
    public static readonly List<string> Shared = new List<string>();
    private readonly List<string> files = new List<string>();

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public void Share() => Shared.AddRange(files);
}
