<!-- Stand-in for the phone SDK's XAML code generator: one C# partial class per XAML file. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="uri"/>
  <xsl:variable name="presentation" select="'http://schemas.microsoft.com/winfx/2006/xaml/presentation'"/>

  <xsl:template name="last">
    <xsl:param name="s"/>
    <xsl:choose>
      <xsl:when test="contains($s, '.')"><xsl:call-template name="last"><xsl:with-param name="s" select="substring-after($s, '.')"/></xsl:call-template></xsl:when>
      <xsl:otherwise><xsl:value-of select="$s"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="type">
    <xsl:variable name="ns" select="substring-after(namespace-uri(), 'clr-namespace:')"/>
    <xsl:choose>
      <xsl:when test="namespace-uri() = $presentation"><xsl:value-of select="local-name()"/></xsl:when>
      <xsl:when test="contains($ns, ';')">global::<xsl:value-of select="concat(substring-before($ns, ';'), '.', local-name())"/></xsl:when>
      <xsl:otherwise>global::<xsl:value-of select="concat($ns, '.', local-name())"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="/*">
    <xsl:variable name="class"><xsl:call-template name="last"><xsl:with-param name="s" select="@x:Class"/></xsl:call-template></xsl:variable>
    <xsl:variable name="named" select="descendant::*[@x:Name and not(contains(local-name(), '.'))]"/>
    <xsl:text>// &lt;auto-generated/&gt;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace </xsl:text>
    <xsl:value-of select="substring(@x:Class, 1, string-length(@x:Class) - string-length($class) - 1)"/>
    <xsl:text>
{
    partial class </xsl:text><xsl:value-of select="$class"/><xsl:text>
    {
</xsl:text>
    <xsl:for-each select="$named">
      <xsl:text>        internal </xsl:text><xsl:call-template name="type"/><xsl:value-of select="' '"/><xsl:value-of select="@x:Name"/><xsl:text>;
</xsl:text>
    </xsl:for-each>
    <xsl:text>        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new global::System.Uri("</xsl:text><xsl:value-of select="$uri"/><xsl:text>", global::System.UriKind.Relative));
</xsl:text>
    <xsl:for-each select="$named">
      <xsl:text>            this.</xsl:text><xsl:value-of select="@x:Name"/><xsl:text> = (</xsl:text><xsl:call-template name="type"/><xsl:text>)this.FindName("</xsl:text><xsl:value-of select="@x:Name"/><xsl:text>");
</xsl:text>
    </xsl:for-each>
    <xsl:text>        }
    }
}
</xsl:text>
  </xsl:template>
</xsl:stylesheet>
