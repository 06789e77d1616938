<?xml version="1.0" encoding="utf-8"?>
<!-- Presentation MathML to LaTeX. Elements are matched with and without the MathML namespace. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:m="http://www.w3.org/1998/Math/MathML">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:strip-space elements="*"/>

  <xsl:template match="m:annotation|annotation|m:annotation-xml|annotation-xml"/>

  <xsl:template match="m:mi|mi">
    <xsl:variable name="t" select="normalize-space()"/>
    <xsl:choose>
      <xsl:when test="string-length($t) &gt; 1">\mathrm{<xsl:value-of select="$t"/>}</xsl:when>
      <xsl:otherwise><xsl:value-of select="$t"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="m:mn|mn"><xsl:value-of select="normalize-space()"/></xsl:template>

  <!-- Invisible times, function application and separator give nothing. -->
  <xsl:template match="m:mo|mo">
    <xsl:call-template name="escape">
      <xsl:with-param name="s" select="translate(normalize-space(), '&#x2061;&#x2062;&#x2063;', '')"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="m:mtext|mtext">\text{<xsl:call-template name="escape"><xsl:with-param name="s" select="."/></xsl:call-template>}</xsl:template>

  <xsl:template match="m:mspace|mspace">\ </xsl:template>

  <xsl:template match="m:msup|msup"><xsl:apply-templates select="*[1]" mode="arg"/>^<xsl:apply-templates select="*[2]" mode="arg"/></xsl:template>

  <xsl:template match="m:msub|msub"><xsl:apply-templates select="*[1]" mode="arg"/>_<xsl:apply-templates select="*[2]" mode="arg"/></xsl:template>

  <xsl:template match="m:msubsup|msubsup|m:munderover|munderover"><xsl:apply-templates select="*[1]" mode="arg"/>_<xsl:apply-templates select="*[2]" mode="arg"/>^<xsl:apply-templates select="*[3]" mode="arg"/></xsl:template>

  <xsl:template match="m:mfrac|mfrac">\frac<xsl:apply-templates select="*[1]" mode="arg"/><xsl:apply-templates select="*[2]" mode="arg"/></xsl:template>

  <xsl:template match="m:msqrt|msqrt">\sqrt{<xsl:apply-templates/>}</xsl:template>

  <xsl:template match="m:mroot|mroot">\sqrt[<xsl:apply-templates select="*[2]"/>]<xsl:apply-templates select="*[1]" mode="arg"/></xsl:template>

  <xsl:template match="m:mover|mover">\overset<xsl:apply-templates select="*[2]" mode="arg"/><xsl:apply-templates select="*[1]" mode="arg"/></xsl:template>

  <xsl:template match="m:munder|munder">\underset<xsl:apply-templates select="*[2]" mode="arg"/><xsl:apply-templates select="*[1]" mode="arg"/></xsl:template>

  <xsl:template match="m:mfenced|mfenced">
    <xsl:variable name="separators" select="translate(concat(@separators, substring(',', 1 div not(@separators))), ' ', '')"/>
    <xsl:text>\left</xsl:text>
    <xsl:call-template name="fence"><xsl:with-param name="f" select="concat(@open, substring('(', 1 div not(@open)))"/></xsl:call-template>
    <xsl:for-each select="*">
      <xsl:if test="position() &gt; 1">
        <xsl:variable name="i" select="position() - 1"/>
        <xsl:value-of select="substring($separators, 1 + ($i - 1) mod string-length($separators), 1)"/>
      </xsl:if>
      <xsl:apply-templates select="."/>
    </xsl:for-each>
    <xsl:text>\right</xsl:text>
    <xsl:call-template name="fence"><xsl:with-param name="f" select="concat(@close, substring(')', 1 div not(@close)))"/></xsl:call-template>
  </xsl:template>

  <xsl:template match="m:mtable|mtable">\begin{matrix}<xsl:for-each select="*"><xsl:if test="position() &gt; 1">\\</xsl:if><xsl:for-each select="*"><xsl:if test="position() &gt; 1">&amp;</xsl:if><xsl:apply-templates/></xsl:for-each></xsl:for-each>\end{matrix}</xsl:template>

  <!-- A group for sub- and superscripts and arguments. -->
  <xsl:template match="*" mode="arg">{<xsl:apply-templates select="."/>}</xsl:template>

  <xsl:template name="fence">
    <xsl:param name="f"/>
    <xsl:choose>
      <xsl:when test="$f = ''">.</xsl:when>
      <xsl:when test="$f = '{' or $f = '}'">\<xsl:value-of select="$f"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="$f"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Characters with a meaning in LaTeX get a backslash. -->
  <xsl:template name="escape">
    <xsl:param name="s"/>
    <xsl:if test="$s != ''">
      <xsl:if test="contains('{}&amp;#%$_', substring($s, 1, 1))">\</xsl:if>
      <xsl:value-of select="substring($s, 1, 1)"/>
      <xsl:call-template name="escape"><xsl:with-param name="s" select="substring($s, 2)"/></xsl:call-template>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
