/*
 * Takes a folder path as the first argument, renames that folder with a "-0" suffix, and groups
 * its .jpg and .jpeg files by the name part before the first underscore. Each group is written
 * into a new folder at the original path: groups of several files are merged with
 * ImageList.Combine, and single files are copied. The old folder is then renamed with the group
 * count as its suffix.
 */
using NHPB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BraneVan
{
    class Program
    {
        static List<string> extensions = new List<string>()
        {
            ".jpg",
            ".jpeg"
        };

        static void Main(string[] args)
        {
            if (args != null && args.Length != 0)
            {
                var targets = new Dictionary<string, List<string>>();

                // The "-0" suffix stays when no groups are found; otherwise it is replaced at the
                // end.
                var source = args[0] + "-0";

                // Change directory name.
                Directory.Move(args[0], source);

                Console.Write("影像分組中...");

                // Create file groups.
                var files = Directory.GetFiles(source);

                // Sorting by path orders each group's files by name, which sets the order passed
                // to Combine.
                Array.Sort(files);

                foreach (var file in files)
                {
                    // The extension match ignores case, so ".JPG" files are taken too.
                    if (extensions.Contains(Path.GetExtension(file).ToLowerInvariant()))
                    {
                        var names = Path.GetFileNameWithoutExtension(file).Split('_');
                        // For example, "scan_01.JPG" gives the key "scan.JPG". Because the
                        // original extension case is kept, "scan_02.jpg" lands in a separate
                        // group.
                        var group = names[0] + Path.GetExtension(file);

                        if (!targets.ContainsKey(group))
                        {
                            targets.Add(group, new List<string>());
                        }

                        targets[group].Add(file);
                    }
                }

                Console.WriteLine("完成，共 " + targets.Count + " 組影像。");

                // Process groups.
                foreach (var group in targets.Keys)
                {
                    // The earlier move freed the original path, so the output folder is created
                    // there.
                    var output = Directory.CreateDirectory(args[0] + Path.DirectorySeparatorChar).FullName + group;

                    if (targets[group].Count > 1)
                    {
                        var image = ImageList.Combine(targets[group].ToArray());

                        image.Save(output);

                        Console.WriteLine("檢查到 " + targets[group].Count + " 張影像，合併於 " + output);
                    }
                    else
                    {
                        File.Copy(targets[group][0], output);

                        Console.WriteLine("檢查到 " + targets[group].Count + " 張影像，儲存於 " + output);
                    }
                }

                // Rename source folder.
                if (targets.Count != 0)
                {
                    // For example, three groups rename "photos-0" to "photos-3".
                    Directory.Move(source, args[0] + "-" + targets.Count);
                }

                Console.Write("處理完畢，請按任意鍵退出...");
            }
            else
            {
                Console.Write("請將處理資料夾拖移至程序圖示上方執行...");
            }

            Console.ReadKey();
        }
    }
}
