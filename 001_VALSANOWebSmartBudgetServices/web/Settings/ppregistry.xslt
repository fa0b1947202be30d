<?xml version="1.0" encoding="utf-8"?>
<!-- Register print (CrRrRp, ReportService.CreateReestrReport): the XML of web_eod_save_sample_2_repxml as an HTML table.
     Each element under the root is a document of the register; its attributes or child elements are the columns. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:template match="/">
    <xsl:variable name="first" select="/*/*[1]" />
    <html>
      <head>
        <title>Реестр документов</title>
      </head>
      <body>
        <h3>Реестр документов</h3>
        <table border="1" cellspacing="0" cellpadding="3">
          <tr>
            <th>№</th>
            <xsl:for-each select="$first/@* | $first/*">
              <th><xsl:value-of select="name()" /></th>
            </xsl:for-each>
          </tr>
          <xsl:for-each select="/*/*">
            <tr>
              <td><xsl:value-of select="position()" /></td>
              <xsl:for-each select="@* | *">
                <td><xsl:value-of select="." /></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
        <p>Всего документов: <xsl:value-of select="count(/*/*)" /></p>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
