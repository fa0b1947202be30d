/*
 * Chooses a parser by the first two letters of a file's extension (BR or LB go to BrLboParser, all
 * others to StandardEdeParser) and runs its two cleanup steps before returning it.
 */
namespace VALSANO.Web.SmartBudget.Classes
{
  using System;
  using System.IO;
  using Interfaces;

  public static class ParserBuilder
  {
    public static IParser GetParser(string fileName)
    {
      if(String.IsNullOrEmpty(fileName.Trim()))
        throw new ArgumentNullException("fileName", "Имя файла не инициализировано или пустое");
      FileInfo fileInfo = new FileInfo(fileName);
      IParser parser;
      // For "data.lbo" the extension ".lbo" gives "LB"; an extension of fewer than two letters
      // makes Substring throw.
      string parserType = fileInfo.Extension.Trim('.').Substring(0, 2).ToUpper();
      switch (parserType)
      {
        case "BR":
        case "LB":
          parser = new BrLboParser(fileName);
          break;
        default:
          parser = new StandardEdeParser(fileName, parserType);
          break;
      }

      parser.ReplaceForbiddenSymbols();
      parser.RestoreLineEnds();

      return parser;
    }
  }
}
