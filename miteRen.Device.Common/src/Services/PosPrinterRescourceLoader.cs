/*
 * Loads POS printer type definitions from JSON once, then serves them from memory. The first call
 * supplies the JSON text; if that text is empty, PrinterTypes.json is read from the working
 * directory. Once the list is filled, later calls reuse it and ignore the JSON passed to them.
 * After loading, each CUSTOM type with a parent inherits commands from its chain of ancestors.
 */
using System.Text.Json;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;

namespace miteRen.Device.Common.Services;

public class PosPrinterRescourceLoader : IPosPrinterRescourceLoader
{
    private List<PosPrinterType> _printerRescources { get; set; } = [];
    private LoaderType _loadFrom = LoaderType.JSON;
    private string _jsonString = "";
    private List<PosPrinterType> GetPrinterRescources()
    {
        if (_printerRescources.Count < 1)
        {
            LoadRescources();
        }
        return _printerRescources;
    }
    public PosPrinterType GetPosPrinterType(string id, string jsonString, LoaderType loadFrom = LoaderType.JSON)
    {
        _loadFrom = loadFrom;
        _jsonString = jsonString;
        // Returns null when no type has that id.
        return GetPrinterRescources().Where(w => w.Id == id).FirstOrDefault();
    }

    public List<PosPrinterType> GetPosPrinterTypes(string jsonString, LoaderType loadFrom = LoaderType.JSON)
    {
        _loadFrom = loadFrom;
        _jsonString = jsonString;
        return GetPrinterRescources();
    }

    private void LoadRescources()
    {
        // Only the JSON loader fills the list; any other loader type leaves it empty.
        if (_loadFrom == LoaderType.JSON)
        {
            _printerRescources = LoadJson();
        }
        FillCommandsFromParentTypes();

    }

    public List<PosPrinterType> LoadJson()
    {
        if (string.IsNullOrEmpty(_jsonString))
        {
            string jsonFilePath = "PrinterTypes.json";
            _jsonString = File.ReadAllText(jsonFilePath);
        }

        return JsonSerializer.Deserialize<List<PosPrinterType>>(_jsonString);


    }

    private void FillCommandsFromParentTypes()
    {
        if (_printerRescources.Count < 0)
        {
            return;
        }
        // Walks up the ParentId chain and adds each ancestor's commands whose Id the child does
        // not already have, so nearer ancestors win. Example: the child has A, its parent has A
        // and B, and the grandparent has B and C; the child ends with A, the parent's B and the
        // grandparent's C.
        foreach (var type in _printerRescources.Where(w => w.Type == PrinterType.CUSTOM && !string.IsNullOrEmpty(w.ParentId)).ToList())
        {
            var parentId = type.ParentId;
            while (!string.IsNullOrEmpty(parentId))
            {
                var parent = _printerRescources.Where(w => w.Id == parentId).FirstOrDefault();
                if (parent != null)
                {
                    var parentCommands = parent.Commands.Where(w => !type.Commands.Select(s => s.Id).Contains(w.Id)).ToList();
                    type.Commands.AddRange(parentCommands);
                    parentId = parent.ParentId;
                }
                else
                {
                    break;
                }
            }
        }
    }
}
