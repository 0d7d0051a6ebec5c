<html>
<head>
<title>fenvozo administration - Locale</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Locale</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="locale_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Locale</td><td><input type="text" name="locale" value="%locale%" size="20"></td></tr>
<tr><td>Encoding</td><td><input type="text" name="encoding" value="%encoding%" size="20"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
