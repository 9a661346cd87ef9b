/*
 * Builds a report model whose constructor can preload a fixed header of six lines. When asked for
 * it, each of the first five lines gets one centered, bold column whose value comes from an
 * expression over #NNN# placeholders, and the sixth line has no columns. When not asked, the
 * constructor assigns nothing beyond what BaseReportModel sets up.
 */
using DevExpress.XtraReports.UI;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Extensions;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;
using System.Drawing;
using System.Drawing.Imaging;

namespace miteRen.Device.Common.Reporting
{
    public class ReportModel : BaseReportModel
    {
        /// <summary>
        /// defaultHead chooses between the preset header and leaving HeaderLines as this
        /// constructor found it; passing false assigns nothing here.
        /// </summary>
        public ReportModel(bool defaultHead)
        {

            if (defaultHead)
            {
                // The whole list is replaced in one assignment, not appended to. Each line is
                // built with 75 as its first argument and an index running 0 to 5 as its second,
                // matching the order in which the lines are listed.
                HeaderLines = [
                    new(75,0){ Cols=[
                        new PrintColumn
                        {
                            // All five columns share the same settings: BeginIndex 16 with Length
                            // 43 covers positions 16 through 58, and the value is centered in that
                            // span. isExpression is true, so Expression rather than the empty Text
                            // supplies the content. Each column gets its own new Model.Image
                            // instance.
                            Id="e21b0373f6e8460abbc6f4a36b37a2b9",Text="",Expression="#253#",Image=new Model.Image(),
                            Settings  = new PrintColumnSettings
                            {
                                    BeginIndex=16 ,  Length=43 ,isExpression=true ,AssignExtraSpace=false, Alignment=Align.Center,
                                    IsBold=true, IsItalic=false, IsUnderlined=false, AllowNewLine=true, AllowTrim=true
                            }
                        }
                    ]},
                    new(75,1){ Cols=[
                        new PrintColumn
                        {
                            // Two placeholders are joined with a single space between them, and
                            // the next column follows the same pattern with its own pair.
                            Id="2a846f6bd0504a348b21368992d1801e",Text="",Expression="#254# + ' ' + #257#",Image=new Model.Image(),
                            Settings  = new PrintColumnSettings
                            {
                                    BeginIndex=16 ,  Length=43 ,isExpression=true ,AssignExtraSpace=false, Alignment=Align.Center,
                                    IsBold=true, IsItalic=false, IsUnderlined=false, AllowNewLine=true, AllowTrim=true
                            }
                        }
                    ]},
                    new(75,2) { Cols=[
                        new PrintColumn
                        {
                            Id="eb1d1254150942f0bd984e6de7662503",Text="",Expression="#255# + ' ' + #258#",Image=new Model.Image(),
                            Settings  = new PrintColumnSettings
                            {
                                    BeginIndex=16 ,  Length=43 ,isExpression=true ,AssignExtraSpace=false, Alignment=Align.Center,
                                    IsBold=true, IsItalic=false, IsUnderlined=false, AllowNewLine=true, AllowTrim=true
                            }
                        }
                    ]},
                    new(75,3) { Cols=[
                        new PrintColumn
                        {
                            Id="18c1ae1043404d01aeff6bec229b06ad",Text="",Expression="#261#",Image=new Model.Image(),
                            Settings  = new PrintColumnSettings
                            {
                                    BeginIndex=16 ,  Length=43 ,isExpression=true ,AssignExtraSpace=false, Alignment=Align.Center,
                                    IsBold=true, IsItalic=false, IsUnderlined=false, AllowNewLine=true, AllowTrim=true
                            }
                        }
                    ]},
                    new(75,4) { Cols=[
                        new PrintColumn
                        {
                            // Iif tests #266#: when it equals true the line shows the first label
                            // followed by #267#, otherwise the second label followed by #252#.
                            Id="dc84f746d8a04ad8924ad6b7a993aa7c",Text="",Expression="Iif(#266# == true, 'ID št. za DDV ' + #267#, 'Davčna številka ' + #252#)",Image=new Model.Image(),
                            Settings  = new PrintColumnSettings
                            {
                                    BeginIndex=16 ,  Length=43 ,isExpression=true ,AssignExtraSpace=false, Alignment=Align.Center,
                                    IsBold=true, IsItalic=false, IsUnderlined=false, AllowNewLine=true, AllowTrim=true
                            }
                        }
                    ]},
                    new(75,5) {  Cols=[] }
                    ];
            }
        }
    }

  
}
